/*
 * Hosts the preferences modal: a column of text buttons, one per category panel, beside a content
 * area where ShowCategory leaves only the chosen panel active. Init initializes each listed
 * category, creates its button from the panel's GameObject name and shows the first panel.
 * SetTheme restyles the column and passes the style on to each category. OpenAtTab opens the modal
 * through the main canvas's modal container and then selects a tab by index.
 */
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences
{
    public class PreferencesModal : ModalBase
    {
        [SerializeField]
        private TextMeshProUGUI _categoryLabel;
        [SerializeField]
        private RectTransform _categoryButtonContainer;

        /// <summary>
        /// The order of this array sets the button order, the first panel shown and the meaning of
        /// each tab index.
        /// </summary>
        private GameObject[] _categories;

        [field: Header("Categories")]
        [field: SerializeField]
        private AppearencePrefCat             _appearence;
        [field: SerializeField]
        private FiltersPrefCat                _filter;
        [field: SerializeField]
        private MapboxPrefCat                 _mapbox;
        [field: SerializeField]
        private WidgetsPrefCat                _widgets;
        [field: SerializeField]
        private PerformancePrefCat            _performance;
        [field: SerializeField]
        private ScreenshotPrefsCat            _screenshots;

        public override string ModalHeader => "Preferences";
        public override Vector2 ModalSize => new Vector2(600, 450);

        private List<Button> _categoryButtons;
        private Image CategoryContainerBg => _categoryButtonContainer.GetComponent<Image>();

        public override void Init()
        {
            _categoryButtons = new();
            // Filter sits at index 0, so it opens first. OpenTab indexes this array directly, so a
            // Tab value cast to int must match this order.
            _categories = new GameObject[] {
                _filter.gameObject,
                _mapbox.gameObject,
                _widgets.gameObject,
                _performance.gameObject,
                _screenshots.gameObject
            };

            _filter.Init();
            _mapbox.Init();
            _widgets.Init();
            _performance.Init();
            _screenshots.Init();

            foreach (GameObject category in _categories)
            {
                // The button's name and label come from the panel's GameObject name, which
                // ShowCategory also writes to the header label.
                Button categoryButton = UiSetupProvider.NewButtonObject(category.name, _categoryButtonContainer, category.name, 24);
                TMP_Text text = categoryButton.transform.GetChild(0).GetComponent<TMP_Text>();
                // Making the text the target graphic means hover and press colors tint the label
                // rather than a background.
                categoryButton.targetGraphic = text;
                // Moves the label's left edge 10 units in from the button's left edge.
                text.rectTransform.offsetMin = Vector2.right * 10;
                text.alignment = TextAlignmentOptions.MidlineLeft;
                categoryButton.onClick.AddListener(() => ShowCategory(category));

                _categoryButtons.Add(categoryButton);
            }

            // Each time the modal opens, the cloud map setups are refreshed through
            // ApplicationSettings.
            IsOpen.OnTrue += ApplicationSettings.RefreshCloudMapSetups;
            ShowCategory(_categories[0]);
        }

        public override void SetTheme(IUiStyle style)
        {
            _categoryLabel.StyleText(TextType.Header3);

            CategoryContainerBg.color  = style.UiLight;
            CategoryContainerBg.sprite = style.UiElements.FreeWindowFill;
            CategoryContainerBg.type   = Image.Type.Sliced;

            foreach (Button categoryButton in _categoryButtons)
            {
                categoryButton.StyleLink(categoryButton.transform.GetChild(0).GetComponent<TMP_Text>(), style);
                categoryButton.transform.GetChild(0).GetComponent<TMP_Text>().StyleTextKeepSize();
                // The button's background image is hidden, so each category appears as a styled
                // text link.
                categoryButton.GetComponent<Image>().enabled = false;
            }
            _filter   .SetTheme(style);
            _mapbox   .SetTheme(style);
            _widgets  .SetTheme(style);
            _performance.SetTheme(style);
            _screenshots.SetTheme(style);
        }

        public static void OpenAtTab(Tab tab) => AppManagers.UiManager.Instance.Canvases.MainCanvas.ModalsContainer
                                                            .Open<PreferencesModal>().OpenTab((int)tab);

        public void OpenTab(int tabNumber)
        {
            // An index outside the array is ignored, and the current panel stays shown.
            if (tabNumber >= 0 && tabNumber < _categories.Length)
            {
                ShowCategory(_categories[tabNumber]);
            }
        }

        public void ShowCategory(GameObject settings)
        {
            // All listed panels are hidden first; the requested one is then enabled even if it is
            // not in the list.
            foreach (GameObject category in _categories)
            {
                category.SetActive(false);
            }
            settings.SetActive(true);

            _categoryLabel.text = settings.name;
        }
    }
}
