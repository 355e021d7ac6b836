using Dorvorio.Pres.Theme;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Shows one sprite on a toggle's graphic while it is on and another while it is off.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleButtonSpriteSwap : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite _onSprite;
        [SerializeField] private Sprite _offSprite;

        private Toggle _toggle;
        private Toggle Toggle => _toggle ? _toggle : _toggle = GetComponent<Toggle>();

        private void Awake() => Toggle.onValueChanged.AddListener(_ => RefreshSprites());

        /// <summary>
        /// Needed after the toggle was set without notifying.
        /// </summary>
        public void RefreshSprites() => _image.sprite = Toggle.isOn ? _onSprite : _offSprite;

        public void SetTheme(IUiStyle style)
        {
            _image.color = style.IconColor;
            RefreshSprites();
        }
    }
}
