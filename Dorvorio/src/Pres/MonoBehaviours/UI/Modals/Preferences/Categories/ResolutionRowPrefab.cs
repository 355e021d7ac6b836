/*
 * Shows one screenshot resolution as a selectable row: its name, size text, ratio and a scaled
 * rectangle that previews its aspect. A button flips the resolution's m_Active flag and recolors
 * the row to match. Init stores the resolution, index and manager, and it must run before SetTheme
 * or the toggle methods because they read _res.
 */
using AlmostEngine.Screenshot;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    public class ResolutionRowPrefab : MonoBehaviour
    {
        private int _index;
        private ScreenshotResolution _res;
        private ScreenshotManager _manager;

        [SerializeField] private Button _toggleActiveButton;
        [SerializeField] private Image _outline;
        [SerializeField] public RectTransform _aspectPreview;

        [Space]
        [SerializeField] public TMP_Text _nameText;
        [SerializeField] public TMP_Text _resolutionText;
        [SerializeField] public TMP_Text _aspectText;

        /// <summary>
        /// Length in UI units of the longer edge of the aspect preview.
        /// </summary>
        private const float MaxSize = 100f;

        public void Init(ScreenshotResolution res, int index, ScreenshotManager screenshotManager)
        {
            _index = index;
            _res = res;
            _manager = screenshotManager;

            name = res.m_ResolutionName;

            _nameText.text = res.m_ResolutionName;
            _resolutionText.text = $"{res.m_Height} x {res.m_Width}";
            // A null ratio shows as an empty label.
            _aspectText.text = res.m_Ratio ?? "";

            _toggleActiveButton.onClick.AddListener(ToggleResolutionOn);

            RefreshIsOnVisuals();
            SetAspectPreview(res);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            _nameText.StyleText(TextType.Regular);
            _resolutionText.StyleText(TextType.Regular);
            _aspectText.StyleText(TextType.Regular);
            _outline.color = style.UiBorderColor;
            RefreshIsOnVisuals();
        }

        /// <summary>
        /// Scales the longer side to MaxSize and the shorter side in proportion. For example,
        /// 1920x1080 gives 100 by 56.25 and 1080x1920 gives 56.25 by 100. A square takes the first
        /// branch and gives 100 by 100; if both sides are 0, the division yields NaN.
        /// </summary>
        private void SetAspectPreview(ScreenshotResolution res)
        {
            int w = res.m_Width;
            int h = res.m_Height;

            if (w >= h)
            {
                float scaledHeight = MaxSize * (h / (float)w);
                _aspectPreview.sizeDelta = new Vector2(MaxSize, scaledHeight);
            }
            else
            {
                float scaledWidth = MaxSize * (w / (float)h);
                _aspectPreview.sizeDelta = new Vector2(scaledWidth, MaxSize);
            }
        }
        
        public void ToggleResolutionOn() => SetResolutionOn(!_res.m_Active);

        public void SetResolutionOn(bool on)
        {
            // Writes the flag on the stored _res object, then recolors the row.
            _res.m_Active = on;
            RefreshIsOnVisuals();
        }
        
        private void RefreshIsOnVisuals()
        {
            Graphic[] graphics = new Graphic[] { _nameText, _resolutionText, _aspectText };
            _toggleActiveButton.SetSelectableColors(_res.m_Active ? SelectableStyle.On : SelectableStyle.Off,
                graphics);
            // These run after the state colors are applied, so the two secondary labels end at 75%
            // alpha.
            _resolutionText.SetAlpha(0.75f);
            _aspectText.SetAlpha(0.75f);
        }


        private string TryGetResolutionName(ScreenshotResolution res)
        {
            // Either orientation counts, so 1080x1920 also returns HD. Sizes outside the three
            // listed return an empty string.
            bool Match(int w, int h) =>
                (res.m_Width == w && res.m_Height == h) ||
                (res.m_Width == h && res.m_Height == w); // allow rotated version

            if (Match(1920, 1080)) return "HD";
            if (Match(2048, 1080)) return "2K";
            if (Match(3840, 2160)) return "4K";
            return string.Empty;
        }
    }
}
