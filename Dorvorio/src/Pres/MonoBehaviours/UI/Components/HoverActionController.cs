using System;
using Dorvorio.Pres.Input;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Runs an action when the pointer enters its object and another when it leaves, each after
    /// its own delay. A delayed action is dropped if the pointer has come back or gone again by
    /// then. Subclasses hear drags of the object through OnGrab and OnDrop.
    /// </summary>
    public class HoverActionController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Action _onHoverEnter;
        private Action _onHoverExit;
        private float _enterDelay;
        private float _exitDelay;

        public bool IsHovered { get; private set; }

        public void Init(Action onHoverEnter, Action onHoverExit) => Init(onHoverEnter, 0f, onHoverExit);

        public void Init(Action onHoverEnter, float enterDelay, Action onHoverExit, float exitDelay = 0f)
        {
            _onHoverEnter = onHoverEnter;
            _enterDelay = enterDelay;
            _onHoverExit = onHoverExit;
            _exitDelay = exitDelay;
        }

        public void OnPointerEnter(PointerEventData eventData) => SetHovered(true);

        public void OnPointerExit(PointerEventData eventData) => SetHovered(false);

        private void SetHovered(bool isHovered)
        {
            IsHovered = isHovered;
            var action = isHovered ? _onHoverEnter : _onHoverExit;
            var delay = isHovered ? _enterDelay : _exitDelay;
            if (delay <= 0f)
            {
                action?.Invoke();
                return;
            }

            InputHandler.Instance.CallTimerId($"HoverActionController_{GetInstanceID()}", delay, () =>
            {
                if (this && IsHovered == isHovered) action?.Invoke();
            });
        }

        protected virtual void OnGrab(PointerEventData eventData)
        {
        }

        protected virtual void OnDrop(PointerEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData) => OnGrab(eventData);

        /// <summary>
        /// Present because Unity sends begin and end of a drag only to objects that take the drag
        /// itself.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData) => OnDrop(eventData);
    }
}
