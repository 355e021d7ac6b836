/*
 * Drives a modal overlay with two panels: one where the user types a name and description to save
 * a scenario, and one that lists existing scenarios for loading, with search and sorting. BaseInit
 * must run first, because it wires every button and input listener, sets the default sort, builds
 * the preview pool and subscribes LoadScenarios to the portfolio manager's created/deleted event.
 * Saving only raises OnSaveScenario, and the caller reports progress back through
 * SetSaveScenarioIsLoading. Loading shows the manager's cached scenarios at once and replaces them
 * when GetScenarios calls back. A dictionary keyed by scenario holds the shown previews, and
 * sorting, searching and theming all walk it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Portfolio;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class PortfolioViewOverlay : MonoBehaviour
    {
        // === Inspector References === //

        [SerializeField] private FadeableElement _fader;
        /// <summary>
        /// Every button in this array is wired to Hide in BaseInit.
        /// </summary>
        [SerializeField] private Button[] _closeButtons;

        [Header("Save scenario")]
        [SerializeField] private RectTransform _saveScenarioContainer;
        [SerializeField] private LabeledElement _nameInput;
        [SerializeField] private LabeledElement _descriptionInput;
        [SerializeField] private UIManagerProgressBarLoop _saveScenarioLoadingBar;
        [SerializeField] private Button _saveScenarioButton;

        [Header("Load scenario")]
        [SerializeField] private RectTransform _loadScenarioContainer;
        [SerializeField] private UIManagerProgressBarLoop _scenariosLoadingBar;
        [SerializeField] private TMP_InputField _searchScenariosInput;
        [SerializeField] private Button _clearSearchScenariosButton;
        [SerializeField] private LabeledElement _sortScenariosDropdown;
        [SerializeField] private ScrollRect _scenariosScrollRect;
        [SerializeField] private TMP_Text _scenariosLoadingMessage;

        [Space]
        [Header("Prefabs")]
        [SerializeField] private ScenarioPreviewUi _scenarioPreviewPrefab;

        [Header("Stylables")]
        [SerializeField] private TMP_Text[] _text;
        [SerializeField] private Image[] _bg;

        // === Local References === //

        private Pool<ScenarioPreviewUi> _scenarioPreviewPool;
        /// <summary>
        /// Filled only by InstantiateScenarios; Add throws if an equal scenario appears twice in
        /// one batch.
        /// </summary>
        private readonly Dictionary<Scenario, ScenarioPreviewUi> _activeScenarioPreview = new Dictionary<Scenario, ScenarioPreviewUi>();
        private ScenarioSortType _scenarioSortType = ScenarioSortType.DateCreated;

        // === Events === //

        public Action<Scenario> OnLoadScenario;
        public Action<string, string> OnSaveScenario;

        // === Data === //

        private bool _saveScenarioIsLoading;

        // === Initialization === //

        public void BaseInit()
        {
            foreach (Button closeButton in _closeButtons)
            {
                closeButton.onClick.AddListener(Hide);
            }

            // Any text change re-checks the save button, so it follows the name field as the user
            // types.
            _nameInput.InputFieldTmp.onValueChanged.AddListener(_ => ValidateCanSaveScenario());
            _descriptionInput.InputFieldTmp.onValueChanged.AddListener(_ => ValidateCanSaveScenario());
            _saveScenarioButton.onClick.AddListener(SaveScenarioClicked);

            ClearSaveScenarioInput();
            // Besides hiding the loading bar, this enables both inputs and clears them again,
            // leaving the save button disabled until a name is typed.
            SetSaveScenarioIsLoading(false);

            _searchScenariosInput.onValueChanged.AddListener(SearchScenarios);
            _clearSearchScenariosButton.onClick.AddListener(ClearScenariosSearch);
            
            // The selected index is cast straight to ScenarioSortType on the next line, so these
            // labels must stay in the enum's order.
            _sortScenariosDropdown.DropdownTmp.SetOptions(new[] {"Name", "Time created", "Created by"});
            _sortScenariosDropdown.DropdownTmp.onValueChanged.AddListener(index => SetScenarioSorting((ScenarioSortType)index));
            // No previews exist yet, so this only stores the sort type and sets the dropdown
            // value.
            SetScenarioSorting(ScenarioSortType.DateCreated); // Initial default

            (DataManagerFactory.GetPortfolioManager() as PortfolioManager).OnScenariosDeletedOrCreated += LoadScenarios;

            // New previews are created under the scroll content and initialised once; taking from
            // the pool does nothing extra, and returning to it only hides the object.
            _scenarioPreviewPool = new Pool<ScenarioPreviewUi>(() => Instantiate(_scenarioPreviewPrefab, _scenariosScrollRect.content).BaseInit(), i => {}, i => i.gameObject.SetActive(false));
        }

        public void SetTheme(IUiStyle style)
        {
            // The backdrop uses the medium UI colour at half opacity.
            _fader.GetComponent<Image>().color = style.UiMedium.Alpha(0.5f);

            foreach (Button button in _closeButtons)
            {
                button.StyleButton(style, SelectableStyle.Icon);
            }

            foreach (Image image in _bg)
            {
                image.color = style.UiLight;
            }

            _text.StyleText(TextType.Regular);

            _saveScenarioButton.StyleButton(style, SelectableStyle.Standard);
            foreach (LabeledElement labeledInput in new[] {_nameInput, _descriptionInput})
            {
                labeledInput.SetTheme(style);
            }

            _searchScenariosInput.StyleInputField(style);
            _clearSearchScenariosButton.StyleButton(style, SelectableStyle.Icon);
            _sortScenariosDropdown.SetTheme(style);
            _scenariosScrollRect.StyleScrollRect(style);
            
            // Only previews currently in the dictionary are restyled.
            foreach (ScenarioPreviewUi previewUi in _activeScenarioPreview.Values)
            {
                previewUi.SetTheme(style);
            }
        }

        // === Save Scenario === //

        private void ClearSaveScenarioInput()
        {
            _nameInput.InputFieldTmp.text = string.Empty;
            _descriptionInput.InputFieldTmp.text = string.Empty;
            
            ValidateCanSaveScenario();
        }

        private void ValidateCanSaveScenario()
        {
            bool IsValid()
            {
                // While a save is running the button stays disabled whatever the inputs hold.
                if (_saveScenarioIsLoading) return false;
                // Only the name is required; the description may be empty.
                if (_nameInput.InputFieldTmp.text.IsNullOrEmpty()) return false;
                
                return true;
            }

            _saveScenarioButton.interactable = IsValid();
        }

        private void SaveScenarioClicked()
        {
            // The inputs are not cleared here; that happens when the caller later calls
            // SetSaveScenarioIsLoading(false).
            OnSaveScenario?.Invoke(_nameInput.InputFieldTmp.text, _descriptionInput.InputFieldTmp.text);
        }

        public void SetSaveScenarioIsLoading(bool isLoading)
        {
            _saveScenarioIsLoading = isLoading;

            _saveScenarioLoadingBar.gameObject.SetActive(isLoading);

            _nameInput.InputFieldTmp.interactable = !isLoading;
            _descriptionInput.InputFieldTmp.interactable = !isLoading;
            ValidateCanSaveScenario();

            // Clearing runs after the flag is reset, so its own validation sees the empty name and
            // keeps the button disabled.
            if (!isLoading) ClearSaveScenarioInput();
        }
        
        // === Load Scenario === //

        private void LoadScenarios()
        {
            SetIsLoadingScenarios(true);
            
            PortfolioManager portfolioManager = DataManagerFactory.GetPortfolioManager() as PortfolioManager;
            // Shows the cached scenarios straight away so the list is not empty while the fetch
            // runs; the callback replaces these previews.
            InstantiateScenarios(portfolioManager.LoadedScenarios);

            portfolioManager.GetScenarios((scenarios, success) =>
            {
                // For example, a successful empty result shows "No scenarios found" and
                // InstantiateScenarios then empties the list.
                bool hasScenarios = scenarios.HasContent();
                _scenariosLoadingMessage.gameObject.SetActive(!hasScenarios);
                if (!hasScenarios) _scenariosLoadingMessage.text = "No scenarios found";

                // Ending the loading state leaves the message alone, so the message set just above
                // stays visible.
                SetIsLoadingScenarios(false);
                
                if (!success)
                {
                    // On failure the message is overwritten, and the early return keeps the cached
                    // previews on screen.
                    _scenariosLoadingMessage.text = "Failed loading scenarios";
                    _scenariosLoadingMessage.gameObject.SetActive(true);
                    Debug.LogError("Loading scenarios failed");
                    return;
                }
                
                InstantiateScenarios(scenarios);
            });
        }

        public void ShowAndLoadScenarios()
        {
            gameObject.SetActive(true);
            _saveScenarioContainer.gameObject.SetActive(false);
            _loadScenarioContainer.gameObject.SetActive(true);
            
            // Loading runs before the fade starts, so the cached list is already in place as the
            // overlay appears.
            LoadScenarios();
            
            _fader.Show();
        }

        private void RefreshScenarioSorting()
        {
            SetScenarioSorting(_scenarioSortType);
        }

        private void SetScenarioSorting(ScenarioSortType type)
        {
            IEnumerable<KeyValuePair<Scenario, ScenarioPreviewUi>> GetSorted()
            {
                switch (type)
                {
                        // Name and author sort ascending; creation date sorts descending, newest
                        // first.
                        case ScenarioSortType.Name: return _activeScenarioPreview.OrderBy(p => p.Key.Name);
                        case ScenarioSortType.DateCreated: return _activeScenarioPreview.OrderByDescending(p => p.Key.AuditInfo.DateCreated);
                        case ScenarioSortType.Author: return _activeScenarioPreview.OrderBy(p => p.Key.AuditInfo.Author);
                        default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            _scenarioSortType = type;
            // Setting the value without notify keeps the dropdown listener from calling this
            // method again.
            _sortScenariosDropdown.DropdownTmp.SetValueWithoutNotify((int) type);
            foreach (KeyValuePair<Scenario, ScenarioPreviewUi> pair in GetSorted())
            {
                // Moving each preview to the end in sorted order leaves the children sorted: for
                // A, B, C, A goes last, then B after it, then C. Previews hidden by search are
                // reordered too.
                pair.Value.transform.SetAsLastSibling();
            }
        }

        private void SetIsLoadingScenarios(bool isLoading)
        {
            _scenariosLoadingBar.gameObject.SetActive(isLoading);

            _searchScenariosInput.interactable = !isLoading;
            _sortScenariosDropdown.DropdownTmp.interactable = !isLoading;
            
            // Moves the list's top edge 12 units lower while loading.
            _scenariosScrollRect.RectTr().SetOffsetMaxY(isLoading ? -74 : -62);

            if (isLoading)
            {
                // Hidden while loading; the GetScenarios callback decides whether to show it
                // again.
                _scenariosLoadingMessage.gameObject.SetActive(false);
            }
        }

        private void ClearScenariosSearch()
        {
            SearchScenarios(string.Empty);
        }

        private void SearchScenarios(string text)
        {
            // A null or empty search hides the clear button and shows every preview.
            bool isBlank = text.IsNullOrEmpty();
            _clearSearchScenariosButton.gameObject.SetActive(!isBlank);
            if (isBlank)
            {
                // Resetting without notify keeps the input listener from re-running this search.
                _searchScenariosInput.SetTextWithoutNotify(string.Empty);
            }

            // Both the query and the compared fields are lower-cased, so matching ignores case.
            text = text.ToLower();
            foreach (KeyValuePair<Scenario, ScenarioPreviewUi> pair in _activeScenarioPreview)
            {
                Scenario scenario = pair.Key;
                // Filter if search is empty or name or author contains string
                bool matchesFilter = isBlank || scenario.Name.ToLower().Contains(text) || scenario.AuditInfo.Author.ToLower().Contains(text);
                    
                pair.Value.gameObject.SetActive(matchesFilter);
            }
        }

        // === Visibility === //
        
        public void ShowSaveScenario()
        {
            gameObject.SetActive(true);
            _loadScenarioContainer.gameObject.SetActive(false);
            _saveScenarioContainer.gameObject.SetActive(true);
            
            ClearSaveScenarioInput();
            
            _fader.Show();
        }

        public void Hide()
        {
            _fader.Hide();
        }

        // === Helpers === //

        private void InstantiateScenarios(Scenario[] scenarios)
        {
            // Returning to the pool hides every old preview before the dictionary is emptied.
            _activeScenarioPreview.Values.ReturnToPool(_scenarioPreviewPool);
            _activeScenarioPreview.Clear();

            // A null or empty array leaves the list empty.
            if (!scenarios.HasContent()) return;

            // Scenarios being deleted get no preview.
            foreach (Scenario scenario in scenarios.Where(s => !s.IsDeleting))
            {
                ScenarioPreviewUi preview = _scenarioPreviewPool.Get();
                
                preview.Init(scenario);
                // Clicking a preview raises OnLoadScenario with that preview's scenario.
                preview.OnClick = () => OnLoadScenario(scenario);
                
                preview.RectTr.SetAsLastSibling();
                preview.gameObject.SetActive(true);
                
                _activeScenarioPreview.Add(scenario, preview);
            }
            
            // Reapplies the current sort, since the loop above added previews in input order.
            RefreshScenarioSorting();

            // The content size controller doesn't always update properly,
            // so we just manually trigger a layout update
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scenariosScrollRect.content);
        }
    }
}
