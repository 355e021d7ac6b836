/*
 * Shows a semi-transparent mesh block whose fade in and out is driven by DOTween, with empty click
 * and hover handlers. SetActive enables the object before fading in, and disables it only when the
 * fade-out completes. Destruction is reported through OnDestroying.
 */
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView {
    public class EditViewInteractionBlock : MonoBehaviour, IClickable {
        [SerializeField] private MeshRenderer _meshRenderer;
        private Tween _fadeTween;

        public void SetActive(bool active) {
            if (active) gameObject.SetActive(true);
            
            // Killing the running fade first matters: otherwise an earlier fade-out could finish
            // after re-activation, and its OnComplete would disable the object again.
            _fadeTween?.Kill();
            _fadeTween = _meshRenderer.material.DOFade(active ? .25f : 0f, .2f).OnComplete(() => {
                if (!active) {
                    gameObject.SetActive(false);
                }
            });
        }

        public void SetTheme(IUiStyle style) {
            _meshRenderer.material.color = style.IconColor.Alpha(.4f);
        }

        public System.Action OnDestroying { get; set; }

        public void HoverEnter() { }

        public void HoverExit() {}

        public void Hover() {}

        public void LongPress() {}

        public void Click() {}

        public void DoubleClick() {}

        public void ZoomToCommand() {}

        [UsedImplicitly] 
        private void OnDestroy() {
            OnDestroying?.Invoke();
        }
    }
}
