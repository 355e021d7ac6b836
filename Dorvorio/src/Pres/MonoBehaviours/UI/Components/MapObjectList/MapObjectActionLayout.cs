using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList
{
    /// <summary>
    /// A row of icon buttons acting on a map object, shown beside it in lists.
    /// </summary>
    public class MapObjectActionLayout : MonoBehaviour
    {
        [SerializeField] private Button _goToPositionButton;
        [SerializeField] private Button _openInfoPanelButton;

        private MapObject _mapObject;
        private bool _baseInited;

        /// <summary>
        /// Wires the buttons once: go to the object on the map, or open its info panel.
        /// </summary>
        public void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            _goToPositionButton.onClick.AddListener(() =>
            {
                if (_mapObject != null) CameraManager.Instance.FocusMapObject(_mapObject);
            });
            _openInfoPanelButton.onClick.AddListener(() => (_mapObject as IClickable)?.DoubleClick());
        }

        public void InitMapObject(MapObject mapObject) => _mapObject = mapObject;

        public void SetVisible(bool visible) => gameObject.SetActive(visible);

        public void SetTheme(IUiStyle style)
        {
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.SetSelectableColors(SelectableStyle.Icon);
            }
        }
    }
}
