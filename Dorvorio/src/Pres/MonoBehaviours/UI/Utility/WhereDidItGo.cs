using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Shows where a closed window went: an outline starts over the window and shrinks onto the
    /// button that opens it again, then fades.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class WhereDidItGo : MonoBehaviour
    {
        private const float Duration = 0.5f;

        [SerializeField] private Image _indicator;

        public void SetTheme(IUiStyle style)
        {
            _indicator.sprite = style.UiElements.FreeWindowOutline;
            _indicator.type = Image.Type.Sliced;
            _indicator.color = style.UiActivePrimary;
            _indicator.raycastTarget = false;
        }

        /// <summary>
        /// Without a target the indicator only fades where the window was.
        /// </summary>
        public void SetIndicatorDefaultShape(RectTransform from, RectTransform target)
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();

            var indicator = _indicator.rectTransform;
            indicator.SetAnchors(Vector2.one * 0.5f);
            indicator.position = from.position;
            indicator.sizeDelta = from.rect.size;
            _indicator.color = _indicator.color.Alpha(1f);

            if (target)
            {
                indicator.DOMove(target.position, Duration).SetEase(Ease.InCirc);
                indicator.DOSizeDelta(target.rect.size, Duration).SetEase(Ease.InCirc);
            }
            _indicator.DOFade(0f, Duration).SetEase(Ease.InCirc).OnComplete(() => gameObject.SetActive(false));
        }
    }
}
