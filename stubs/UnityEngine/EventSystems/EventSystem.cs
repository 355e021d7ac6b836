// Plain stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection and a
// pointer hover the start program sets (no raycast geometry).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject _currentSelected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject => _currentSelected;

        /// <summary>The object under the pointer, set by the start program (Unity finds it by raycasting).</summary>
        public GameObject hoveredGameObject { get; set; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == _currentSelected)
            {
                return;
            }
            var previous = _currentSelected;
            _currentSelected = selected;
            ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        }

        public bool IsPointerOverGameObject() => hoveredGameObject != null && hoveredGameObject.activeInHierarchy;

        /// <summary>Gives the hovered object and its parents, innermost first.</summary>
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
        {
            if (!IsPointerOverGameObject())
            {
                return;
            }
            for (var t = hoveredGameObject.transform; t != null; t = t.parent)
            {
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
            base.OnDisable();
        }
    }
}
