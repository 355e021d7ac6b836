/*
 * Runs the production-profile branch of the import modal. A spreadsheet is imported and parsed
 * through the portfolio manager, and every parsed profile starts out selected. An asset is then
 * found by search or taken from a map object, a profile set is picked, and the selected profiles
 * are uploaded one after another. The static SelectedProductionProfiles list is the shared
 * selection that the sheet checkboxes, the feature preview models and the upload queue all read or
 * change. ImportState and _productionProfileValid together decide which tabs are enabled, whether
 * Create shows and how large the preview is. Init must run first, since it fetches the manager and
 * wires every handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Import;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Util;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.ProductionProfiles;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport
{
    public class ProductionProfileImportUi : BaseImportUi
    {
        public Action OnProfileSetUploaded;
        public List<IProductionProfile> ProductionProfiles;
        /// <summary>
        /// Profile set picked in the profile layout, or null until the user picks one. While it is
        /// null, the Create button stays hidden and RefreshSidePreview skips the duplicate-name
        /// check.
        /// </summary>
        private ProfileSet _selectedProfileSet;

        private IPortfolioManager _prodMan;
        /// <summary>
        /// Gates the assign-asset and profile tabs and the Create button. It becomes false on a
        /// load error, an empty selection, or a duplicate or empty name among included profiles. It
        /// becomes true again when a profile is added to the selection.
        /// </summary>
        private bool _productionProfileValid = true;
        public SheetsController SheetsController;
        /// <summary>
        /// Set by OpenAndInitFileImport when a map object is passed. In that mode the asset comes
        /// from that object instead of a search, the assign-asset tab is left out of ValidateTabs,
        /// and Next jumps from tab 0 to tab 2.
        /// </summary>
        public bool ImportWithPredifinedAsset = false;
        /// <summary>
        /// Map object handed in by OpenAndInitFileImport. It is read only when
        /// ImportWithPredifinedAsset is true, to build the preselected asset.
        /// </summary>
        private Pres.MapObjects.MapObject _mapObjectFromInfoPanel;

        /// <summary>
        /// The data types that carry production profiles, as <see cref="Pres.MapObjects.MapObject.HasProductionProfile"/> names them;
        /// a searched item is matched by the best fit of its type's name (the backend's NpdField is a Field).
        /// </summary>
        public static readonly DataType[] SupportedDataTypes = { DataType.PortfolioDoc, DataType.Field, DataType.Discovery };
        /// <summary>
        /// Static, so one selection list is shared by every instance. ImportFile and ClearAndReset
        /// replace it with a fresh empty list, and parsing appends to it.
        /// </summary>
        public static List<ProductionProfile> SelectedProductionProfiles = new List<ProductionProfile>();
        protected override float _featurePreviewSmallSize { get; } = 200f;
        protected override float _featurePreviewEditableSize { get; } = 200f;
        public override DataType[] AvailableDataTypes { get; } = {DataType.ProductionProfile};

        /// <summary>
        /// Indices follow the order of the Tabs dictionary: file 0, assign asset 1, profile 2,
        /// summary or upload 3. A value of -1 marks a tab this import does not use, and
        /// ValidateTabs skips such entries.
        /// </summary>
        protected override int FileTabIndex { get; } = 0;
        protected override int AttributesTabIndex { get; } = -1;
        protected override int ProfileTabIndex { get; } = 2;
        protected override int AssignAssetTabIndex { get; } = 1;
        protected override int LayerTabIndex { get; } = -1;

        protected override int UploadTabIndex { get; } = 3;
        public override string DocumentationUrl =>
            "https://wiki.example/spaces/ESD/pages/183205889/How+to+import+production+profiles";

        /// <summary>
        /// A new dictionary is built on every access. Its entry order is what the tab indices above
        /// and OnUploadComplete's last-tab lookup rely on.
        /// </summary>
        protected override Dictionary<Button, RectTransform> Tabs =>
            new Dictionary<Button, RectTransform>
            {
                { _importModalContent.ImportTabButton, _importModalContent.ImportContent },
                { _importModalContent.AssignToAssetTabButton, _importModalContent.AssignAssetContent },
                { _importModalContent.ProfileTabButton, _importModalContent.ProfileContent },
                { _importModalContent.SummaryTabButton, _importModalContent.SummaryContent }
            };

        public void Init()
        {
            //Define manager
            _prodMan = DataManagerFactory.GetPortfolioManager();

            _importModalContent.ImportFileButton.interactable = true;

            //Utm inputfader
            _importModalContent.UtmInputFader.HiddenAlpha = 0.5f;

            // BaseInit runs before the list and button wiring below, so the base modal content is
            // set up before handlers are attached to it.
            BaseInit();
            InitializeMapObjectList();

            _importModalContent.MapObjectList.OnSelectionChanged += MapObjectListAssetSelected;
            // Every change of ImportState is routed to SyncState.
            ImportState.OnValueChanged += SyncState;

            _importModalContent.ImportFileButton.onClick.AddListener(ImportFile);
            _importModalContent.CreateButton.onClick.AddListener(SaveAndDrawContent);

            // Search results are limited to items whose reference data type, parsed by best fit,
            // is one of SupportedDataTypes.
            _importModalContent.ItemInputFieldSearch.onEndEdit.AddListener((text) => SearchForAsset(text, true,
                item => SupportedDataTypes.Contains(DataTypeExtensions.TryParseBestFit(item.ReferenceDataType))));

            _importModalContent.ClearSearchButton.onClick.AddListener(ClearSearchForAsset);

            _importModalContent.HomeButton.onClick.AddListener(() =>
            {
                ImportModal.SetStartPage();
                // Going home also drops the map-object mode, so the next import searches for its
                // asset again.
                ImportWithPredifinedAsset = false;
            });

            _importModalContent.ProfileDrawer.Init(OnProfileSetUploaded);
            _importModalContent.ProfileLayout.InitBase(null, ProdLayoutType.Import);

            var portfolioManager = DataManagerFactory.GetPortfolioManager();
            // Each profile-and-set loading notification rebuilds the profile set list through
            // ShowAvailableProfiles.
            portfolioManager.OnProfileAndSetLoading += ShowAvailableProfiles;
            FeatureImportModel.OnAnyIncludeChanged += RefreshObjectCountVisuals;

            // Called last, so the modal starts with no profiles, no selection and no profile set.
            ClearAndReset();
        }

        protected override void ImportFile()
        {
            
            //clear after import
            SelectedProductionProfiles = new List<ProductionProfile>();
            
            base.ImportFile();

            // Only a file source starts parsing, and it does so with the production-profile file
            // type.
            if (_importSource is ImportFileSource importFileSource)
                importFileSource.Import(ImportFileType.ProductionProfile);
        }

        protected override void ChangeTextImportFileButton()
        {
            _importModalContent.ImportFileButton.GetComponentInChildren<TMP_Text>().text =
                "Import production profiles\nRNB formatted Excel (.xlsm, .xlsx)";
        }

        public override void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);

            _importModalContent.ListBackground.color = style.UiLight;
            ComponentStyling.StyleInputField(_importModalContent.ItemInputFieldSearch, style, false);
            _importModalContent.MapObjectList.SetTheme(style);
            _importModalContent.ProfileLayout.SetTheme(style);

            ComponentStyling.StyleInputField(_importModalContent.ProfileItemInputFieldSearch, style, false);
            SheetsController.SetTheme(style);
        }

        /// <summary>
        /// Shows the loading bar and hides old errors, then hands off to the async loader. The
        /// loader is async void, so this method returns before parsing has finished.
        /// </summary>
        protected override void InitImportObject()
        {
            _importModalContent.LoadingBar.gameObject.SetActive(true);
            _importModalContent.ErrorTextTmp.gameObject.SetActive(false);

            // Stays null when the source is not an ImportFileSource as well as when no file was
            // chosen. Both cases log and stop.
            var fileValidity = (_importSource as ImportFileSource)?.FileValidity;

            //File validity is null if the user has not selected a file yet.
            if (fileValidity is null)
            {
                Debug.LogError("File validity is null when trying to import production profile.");
                return;
            }

            LoadProductionProfileAsync(fileValidity);
        }

        /// <summary>
        /// Loads profiles from the first selected path. It continues even when import errors are
        /// reported, so any profiles that did parse still go into ProductionProfiles, the import
        /// model and the preview. The method then subscribes to the remapped features, so later
        /// name or include edits flow back into the selection.
        /// </summary>
        private async void LoadProductionProfileAsync(FileImportValidity fileValidity)
        {
            //Check if file is in failed list
            if (!fileValidity.IsValid)
            {
                ShowErrorMessage("Failed to open the file. Please make sure the file is not open in another program.");
                _productionProfileValid = false;
                fileValidity.IsValid = false;
                return;
            }

            var (profileList, importErrors) =
                await _prodMan.LoadProductionProfileFromPath(fileValidity.FilePath[0]);

            // All import error messages are joined, one per line, under a single heading. For
            // example, two errors give the heading line followed by both messages.
            if (importErrors.Count > 0)
            {
                var errorMsg = "Failed to load production profile from file.\n";
                foreach (var importError in importErrors)
                {
                    errorMsg += importError.ErrorMessage + "\n";
                }

                ShowErrorMessage(errorMsg);
                _productionProfileValid = false;
                fileValidity.IsValid = false;
            }

            ProductionProfiles = profileList;

            // Runs before the feature data and import model are built, so
            // SelectedProductionProfiles is already filled when the filename label below reads it.
            ProductionProfileParsingCompleted(fileValidity);

            (_importSource as ImportFileSource)?.InitializeProductionFeatureData(ProductionProfiles);

            // The import model is rebuilt from the source data after the profiles are attached to
            // it. DrawObjectPreview and SubscribeToFeatureImportModal then work on this new model.
            _importModel = new FeatureCollectionImportModel(_importSource.Data);

            _importModalContent.FilenameLabel.transform.parent
                .gameObject.SetActive(true);

            // The filename comes from the first selected profile and is shown only when that
            // profile carries an original file name.
            if (SelectedProductionProfiles?.Count > 0)
            {
                if (SelectedProductionProfiles[0].OriginalFileName != null)
                    _importModalContent.FilenameLabel.text =
                        $"Filename: {SelectedProductionProfiles[0].OriginalFileName}";
            }

            DrawObjectPreview(false);
            SubscribeToFeatureImportModal();
        }

        /// <summary>
        /// Finishes a parse. An empty result marks the import invalid. Otherwise every parsed
        /// profile is selected, the sheet view and profile inputs are shown, and an asset is chosen
        /// either from the map object or by a search on the first profile's reference name.
        /// </summary>
        private void ProductionProfileParsingCompleted(FileImportValidity fileValidity)
        {
            if (ProductionProfiles.Count == 0)
            {
                // The generic message is shown only if the file was still valid. A file already
                // flagged invalid has already shown its more specific error.
                if (fileValidity.IsValid)
                {
                    ShowErrorMessage("Failed to load production profile from file.");
                }

                _productionProfileValid = false;
                fileValidity.IsValid = false;
                return;
            }

            foreach (var prodProfile in ProductionProfiles)
            {
                // Every parsed profile is appended, so the whole file starts out selected.
                SelectedProductionProfiles.Add(prodProfile as ProductionProfile);
            }

            if (SelectedProductionProfiles.Count > 0)
            {
                _productionProfileValid = true;
            }
            
            // SheetsController is initialised only after the selection is filled, because it works
            // from this instance's profile lists.
            SheetsController.Init(this);

            _importModalContent.ProdProfileInputContent.gameObject.SetActive(true);
            _importModalContent.LoadingBar.gameObject.SetActive(false);

            // A CosmosItem is built from the map object's reference fields and its layer's parent
            // name and icon. The item then goes straight to AssetSelectedChanged, and no search is
            // made.
            if (ImportWithPredifinedAsset)
            {
                //Ta primær referenceID og setter som AssetSelected
                var item = new CosmosItem(_mapObjectFromInfoPanel.ReferenceContentType,
                    _mapObjectFromInfoPanel.ReferenceContentId.ToString(),
                    _mapObjectFromInfoPanel.ReferenceDataType,
                    _mapObjectFromInfoPanel.ReferenceContentName);
                item.SetSublayerInfo(_mapObjectFromInfoPanel.Layer.Parent.Name, _mapObjectFromInfoPanel.Layer.Name,
                    _mapObjectFromInfoPanel.Layer.Parent.Icon);
                AssetSelectedChanged(item);
            }
            else if (ProductionProfiles[0].ReferenceContentName != null)
            {
                //Searcher med første content name
                _importModalContent.ItemInputFieldSearch.text = ProductionProfiles[0].ReferenceContentName;
                LatestSearch = "";
                // The search text box is filled as well, so the user sees what was searched for.
                SearchForAsset(ProductionProfiles[0].ReferenceContentName, true,
                    item => SupportedDataTypes.Contains(DataTypeExtensions.TryParseBestFit(item.ReferenceDataType)));
            }

            // Tabs are rechecked once the selection and asset state have settled after parsing.
            ValidateTabs();
        }

        /// <summary>
        /// Links each remapped feature's name and include flag to the matching profile by feature
        /// Id. A rename then reaches the selected profile, and toggling include adds or removes the
        /// profile.
        /// </summary>
        private void SubscribeToFeatureImportModal()
        {
            _importModel.RemappedFeatures?.ForEach(x =>
            {
                x.Name.OnChanged -= newName => RenameProductionProfile(newName, x.Id);
                x.Name.OnChanged += newName => RenameProductionProfile(newName, x.Id);
                x.Include.OnChanged -= isIncluded => UpdateSelectedProductionProfiles(isIncluded, x.Id);
                x.Include.OnChanged += isIncluded => UpdateSelectedProductionProfiles(isIncluded, x.Id);
            });
        }
        
        /// <summary>
        /// Keeps three views of one choice in step: the selected list, the feature model's include
        /// flag and the sheet checkbox. The checkbox is found by the profile's position in
        /// ProductionProfiles. An empty Id, or an Id that matches no ProductionProfile, does
        /// nothing.
        /// </summary>
        public void UpdateSelectedProductionProfiles(bool include, Guid id)
        {
            if (id == Guid.Empty)
                return;

            if (ProductionProfiles.FirstOrDefault(y => y.ContentId == id) is not ProductionProfile profile)
                return;

            if (include)
            {
                AddProductionProfileToSelectedList(profile);
            }
            else
            {
                RemoveProductionProfileFromSelectedList(profile);
            }
            
            var matchingFeature = _importModel.RemappedFeatures
                .FirstOrDefault(x => x.Id == id);
            // Pushes the same value back onto the feature model, so a change that started at the
            // sheet checkbox also updates the preview.
            matchingFeature?.Include.Set(include);

            //Update checkbox
            SheetsController.RefreshToggleUi(ProductionProfiles.IndexOf(profile), include);

            RefreshSidePreview();
            RefreshCreateButtonEnabled();
            ValidateTabs();
        }

        /// <summary>
        /// The selection is kept free of duplicates by ContentId. Adding a profile that is already
        /// selected returns before anything is revalidated.
        /// </summary>
        private void AddProductionProfileToSelectedList(ProductionProfile profile)
        {
            //Check if the profile is already in the list
            if (SelectedProductionProfiles.Any(x =>
                    x.ContentId == profile.ContentId)) return;

            //Add the profile to the list
            SelectedProductionProfiles.Add(profile);
            _productionProfileValid = true;
            ValidateTabs();
        }

        /// <summary>
        /// Removal is by reference. Once the list is empty the import turns invalid, which disables
        /// the later tabs.
        /// </summary>
        private void RemoveProductionProfileFromSelectedList(ProductionProfile profile)
        {
            SelectedProductionProfiles.Remove(profile);

            if (SelectedProductionProfiles.Count == 0)
            {
                _productionProfileValid = false;
            }

            ValidateTabs();
        }

        /// <summary>
        /// The rename is applied only to a selected profile with that ContentId. A profile that is
        /// not selected keeps its old name.
        /// </summary>
        private void RenameProductionProfile(string newName, Guid contentId)
        {
            RefreshSidePreview();
            SelectedProductionProfiles.FirstOrDefault(x => x.ContentId == contentId)?.UpdateName(newName);
            
            RefreshCreateButtonEnabled();
            ValidateTabs();
        }

        /// <summary>
        /// Marks name clashes on the feature models and recomputes validity, but only while a
        /// profile set is selected and before uploading starts. An included feature clashes when
        /// another included feature with a non-empty, different Id has the same name, when the set
        /// already holds a profile with that name, or when its name is empty.
        /// </summary>
        private void RefreshSidePreview()
        {
            var state = ImportState.Value;
            // Nothing is recomputed before an import starts or once uploading has begun. Validity
            // is frozen from that point on.
            if (state == State.None || state >= State.Uploading)
                return;

            var existingProfileName = new List<string>();
            
            if (_selectedProfileSet != null)
            {
                var existingProfile =
                    _importModalContent.ProfileLayout.ExistingProfileName
                        .TryGetValue(_selectedProfileSet.ContentId, out var existingName);
                if (existingProfile)
                {
                    existingProfileName = existingName.ToList();
                }

                var countNameDuplicate = 0;
                // Each feature is compared with all the others, so a pair of clashing names flags
                // both of them. For example, two included features both named "Base" give
                // countNameDuplicate = 2, and validity becomes false.
                foreach (var _featureImportModel in _importModel.RemappedFeatures)
                {
                    var duplicateName = _importModel.RemappedFeatures
                        .Any(x =>
                            (x.Name.Value == _featureImportModel.Name.Value)
                            && x.Id != Guid.Empty
                            && x.Id != _featureImportModel.Id
                            && x.Include.Value);

                    duplicateName = duplicateName ||
                                    existingProfileName.Contains(_featureImportModel.Name.Value);

                    if (string.IsNullOrEmpty(_featureImportModel.Name))
                    {
                            duplicateName = true;
                            _featureImportModel.IsProfileNameEmpty = true;
                    }
                    else
                    {
                            _featureImportModel.IsProfileNameEmpty = false;
                    }
                        
                    // Excluded features are never shown as clashing and do not count, although
                    // they can still make an included feature clash through the existing set
                    // names.
                    if (_featureImportModel.Include.Value)
                    {
                        _featureImportModel?.ProfileNameExist.Set(duplicateName);
                        if (duplicateName)
                        {
                            countNameDuplicate++;
                        }
                    }
                    else
                    {
                        _featureImportModel?.ProfileNameExist.Set(false);
                    }
                }

                // Validity needs zero clashes among included features and at least one selected
                // profile.
                _productionProfileValid = countNameDuplicate == 0 && SelectedProductionProfiles.Count > 0;
            }
            else if (_importModel?.RemappedFeatures != null)
            {
                foreach (var featureImportModel in _importModel.RemappedFeatures)
                {
                    featureImportModel?.ProfileNameExist.Set(false);
                }
            }
        }

        public override void OpenAndInitFileImport(Pres.MapObjects.MapObject mapObject = null)
        {
            // The import type is set before the base call, so base initialisation runs as a file
            // import.
            _importType = ImportType.File;
            base.OpenAndInitFileImport();
            _importModalContent.ImportFileButton.interactable = true;
            _importModalContent.LoadingBar.gameObject.SetActive(false);
            _importModalContent.ErrorTextTmp.gameObject.SetActive(false);

            // Passing a map object switches on predefined-asset mode. With null, the flag keeps
            // its current value.
            if (mapObject != null)
            {
                ImportWithPredifinedAsset = true;
                _mapObjectFromInfoPanel = mapObject;
            }
        }

        /// <summary>
        /// Detaches the layout handlers, shows the loading state and then rebuilds the profile set
        /// list. Its isLoading argument is not read.
        /// </summary>
        private void ShowAvailableProfiles(bool isLoading)
        {
            var layout = _importModalContent.ProfileLayout;

            //Because these handlers are subscribed each time, they must be unsubscribed before they are subscribed again. Otherwise, they will be called multiple times, causing issues. 
            layout.OnLoadingPermissions -= RefreshProfileSetLoadingBar;
            layout.OnProfileSelectedChanged -= ProfileSelectedChanged;

            _importModalContent.LoadingBar.gameObject.SetActive(true);
            RefreshProfileSetLoadingBar(true);

            GetProfileSetsListAndDraw();
            RefreshSidePreview();
        }

        /// <summary>
        /// Redraws the profile set layout for the current asset, and does nothing until there is
        /// both a selection and an asset. The layout handlers are attached only past those checks.
        /// The first selected profile's reference content id stands for all of them when the
        /// manager looks up existing profiles and sets.
        /// </summary>
        private void GetProfileSetsListAndDraw()
        {
            _importModalContent.LoadingBar.gameObject.SetActive(false);

            if (!SelectedProductionProfiles.HasContent()) return;
            if (AssetSelected == null) return;

            _importModalContent.ProfileSetLabel.text = "Profile set: ";

            var layout = _importModalContent.ProfileLayout;
            layout.OnLoadingPermissions += RefreshProfileSetLoadingBar;
            layout.OnProfileSelectedChanged += ProfileSelectedChanged;

            var (profiles, profileSets) =
                DataManagerFactory.GetPortfolioManager().GetProductionProfileAndSetForMapObject(SelectedProductionProfiles[0].ReferenceContentId);
            
            layout.InitProductionLayout(profiles, profileSets, AssetSelected, ProdLayoutType.Import);
        }

        private void RefreshProfileSetLoadingBar(bool isLoading)
        {
            _importModalContent.ProfileSetLoadingBar.gameObject.SetActive(isLoading);
        }

        public override void Reset()
        {
            ClearAndReset();
        }

        //Since profiles sets are stored locally, it can mix with profile sets already created by the user when refreshing. So they has to be cleared
        protected override void ClearAndReset()
        {
            _productionProfileValid = false;
            _selectedProfileSet = null;
            ProductionProfiles = null;
            SelectedProductionProfiles = new List<ProductionProfile>();
            LatestSearch = string.Empty;
            base.ClearAndReset();
        }

        /// <summary>
        /// Create shows only on the second-to-last tab; with the four tabs above that is index 2,
        /// the profile tab. It also needs a selected set, a valid selection and a state before
        /// Uploading.
        /// </summary>
        protected override void RefreshCreateButtonEnabled()
        {
            _importModalContent.SidePanel.gameObject.SetActive(AssetSelected != null);
            _importModalContent.CreateButton.gameObject.SetActive(_activeTabIndex == TabButtons.Length - 2 &&
                                                                  _selectedProfileSet != null &&
                                                                  _productionProfileValid && ImportState.Value < State.Uploading);
        }

        /// <summary>
        /// Rebuilds the list of (tab index, enabled) pairs, applies it and re-shows the active tab.
        /// In normal mode, assigning an asset needs a valid selection, and the profile tab also
        /// needs an asset. In predefined-asset mode the assign-asset tab has no entry. The upload
        /// tab is enabled only once uploading has started.
        /// </summary>
        protected override void ValidateTabs()
        {
            var uploadSuccessful = ImportState.Value >= State.Uploading;

            if (!ImportWithPredifinedAsset)
            {
                _tabIndexValidationPairs = new List<(int, bool)>
                {
                    (FileTabIndex, true),
                    (AssignAssetTabIndex, _productionProfileValid),
                    (ProfileTabIndex, AssetSelected != null && _productionProfileValid),
                    (UploadTabIndex, uploadSuccessful)
                };
            }
            else
            {
                //Import Profile to asset
                _tabIndexValidationPairs = new List<(int, bool)>
                {
                    (FileTabIndex, true),
                    (ProfileTabIndex, _productionProfileValid),
                    (UploadTabIndex, uploadSuccessful)
                };
            }

            foreach ((int, bool) pair in _tabIndexValidationPairs)
            {
                if (pair.Item1 != -1)
                {
                    SetTabInteractive(pair.Item1, pair.Item2);
                }
            }

            SetTab(_activeTabIndex);
        }

        /// <summary>
        /// Called by the profile layout when the user picks a set. Clash flags and the Create
        /// button depend on the set, so both are refreshed before the tabs.
        /// </summary>
        private void ProfileSelectedChanged(ProfileSet profileSet)
        {
            _selectedProfileSet = profileSet;
            UpdateProfileSummaryUi();
            RefreshSidePreview();
            RefreshCreateButtonEnabled();
            ValidateTabs();
        }

        /// <summary>
        /// A null item stops after the base call. Otherwise every selected profile gets a content
        /// reference built from AssetSelected, and the profile set list is reloaded for that asset.
        /// </summary>
        protected override void AssetSelectedChanged(CosmosItem item)
        {
            base.AssetSelectedChanged(item);

            if (item == null) return;

            foreach (var profile in SelectedProductionProfiles)
            {
                profile.AssignAsset(new ContentReference(
                    AssetSelected.ContentType, AssetSelected.ContentId.ToGuid(),
                    AssetSelected.DataType.ToString(), AssetSelected.Name));
            }

            _importModalContent.ProfileSetLoadingBar.gameObject.SetActive(true);
            ShowAvailableProfiles(true);
        }

        public void OnBecameVisible()
        {
            DataManagerFactory.GetPortfolioManager().GetProductionProfilesData();
        }

        protected override void RefreshAssetSelectedUi(CosmosItem item)
        {
            if (item != null)
            {
                EnableAssetSummaryUi(true);
                UpdateAssetSummaryUi(item);
                UpdateProfileSummaryUi();
            }
        }

        /// <summary>
        /// In predefined-asset mode the Next button is worked out here. The next index is the
        /// active index plus one, except that tab 0 goes straight to 2. Next shows only if a pair
        /// exists for that index and it is enabled.
        /// </summary>
        protected override void RefreshNextButton()
        {
            if (ImportWithPredifinedAsset)
            {
                if (_tabIndexValidationPairs is null || _tabIndexValidationPairs.Count == 0)
                {
                    _importModalContent.NextButton.gameObject.SetActive(false);
                    return;
                }

                NextTabIndex = _activeTabIndex + 1;

                if (_activeTabIndex == 0)
                    NextTabIndex = 2;

                if (NextTabIndex == TabButtons.Length - 2)
                {
                    _importModalContent.NextButton.gameObject.SetActive(false);
                }

                // FirstOrDefault yields (0, false) when no pair matches, so the index comparison
                // below rejects a missing entry.
                var (tabIndex, validated) =
                    _tabIndexValidationPairs.FirstOrDefault(pair => pair.Item1 == NextTabIndex);

                if (tabIndex == NextTabIndex && validated)
                {
                    _importModalContent.NextButton.gameObject.SetActive(true);
                }
                else
                {
                    _importModalContent.NextButton.gameObject.SetActive(false);
                }
            }
            else
            {
                base.RefreshNextButton();
            }
        }

        /// <summary>
        /// The profile-set summary row is visible only while a set is selected.
        /// </summary>
        private void UpdateProfileSummaryUi()
        {
            _importModalContent.ProfileSetLabel.transform.parent.gameObject.SetActive(_selectedProfileSet != null);

            if (_selectedProfileSet != null)
                _importModalContent.ProfileSetLabel.text = "Profile set: " +
                                                           _selectedProfileSet.Name;
        }

        /// <summary>
        /// Starts the upload. It is reached through the Create button, which
        /// RefreshCreateButtonEnabled shows only when a profile set is selected, and
        /// CheckForOverwrite depends on that. Setting the state to Uploading also freezes
        /// RefreshSidePreview and hides Create.
        /// </summary>
        protected override void SaveAndDrawContent()
        {
            InitializeLayerInputButton();
            SetTab(UploadTabIndex);
            ImportState.Value = State.Uploading;
            _importModalContent.DataSourceIcon.gameObject.SetActive(false);
            _importModalContent.ProfileInfoHeader.gameObject.SetActive(false);

            _importModalContent.SuccessCountText.text =
                $"Uploading {SelectedProductionProfiles.Count} production profiles";
            UpdateAssetSummaryUi(AssetSelected);

            _importModalContent.LoadingBar.gameObject.SetActive(true);
            //Reload objects since we can probably select a different object in the main view while the profiles are uploading.
            DrawObjectPreview(true);
            var featureImportModelList = _importModalContent.FeaturePreviewLayout.GetFeatureImportModels();

            // The queue is a copy of the selection at this moment, so later changes to the list do
            // not change what gets uploaded.
            Queue<IProductionProfile> queue = new Queue<IProductionProfile>(SelectedProductionProfiles);

            ProcessQueue(queue, featureImportModelList);
        }

        /// <summary>
        /// Uploads the profiles one at a time. The next dequeue happens inside the previous
        /// upload's callback, so requests never overlap. A failed upload is logged, marked on its
        /// feature model and followed by the next one. OnUploadComplete runs once the queue is
        /// empty.
        /// </summary>
        private void ProcessQueue(Queue<IProductionProfile> queue, List<FeatureImportModel> featureImportModelList)
        {
            if (queue.Count > 0)
            {
                var prodProfile = queue.Dequeue();

                // The set must be assigned before CheckForOverwrite and the upload, so each
                // profile is stored in the chosen set.
                prodProfile.AssignProfileSet(_selectedProfileSet);

                CheckForOverwrite(prodProfile);

                DataManagerFactory.GetPortfolioManager().UploadProductionProfile(prodProfile,
                    (contentId, success, message) =>
                    {
                        if (success)
                        {
                            Debug.Log($"Successfully uploaded the production profile {prodProfile.Name}");

                            // On success, permissions are transferred from the profile's set to
                            // the newly uploaded profile.
                            Singleton<PermissionManager>.Instance.TransferPermissions(prodProfile.ProfileSet,
                                prodProfile.ContentId);

                            var attributeObject = featureImportModelList?.FirstOrDefault(x => x.Id == prodProfile.ContentId);
                            attributeObject?.FeatureLoaded.Set(true);
                        }
                        else
                        {
                            Debug.LogError($"Failed to upload the production profile {prodProfile.Name} {message}");
                            
                            var attributeObject = featureImportModelList?.FirstOrDefault(x => x.Id == prodProfile.ContentId);
                            attributeObject?.FeatureLoaded.Set(false);
                            
                        }

                        ProcessQueue(queue, featureImportModelList);
                    });
            }
            else
            {
                OnUploadComplete(Guid.NewGuid(), true, "All uploads completed");
            }
        }

        /// <summary>
        /// When the selected set already exists in the manager, a profile with the same name and
        /// reference content id takes the existing profile's ContentId. The upload then targets
        /// that existing profile instead of adding a second one.
        /// </summary>
        private void CheckForOverwrite(IProductionProfile newProductionProfile)
        {
            var existingProfile = _prodMan.ProfilesSets.Keys
                .FirstOrDefault(x => x.ContentId == _selectedProfileSet.ContentId);

            if (existingProfile != null)
            {
                _prodMan.ProfilesSets[existingProfile].ForEach(cloudProfile =>
                {
                    if (cloudProfile.Name == newProductionProfile.Name &&
                        cloudProfile.ReferenceContentId == newProductionProfile.ReferenceContentId)
                    {
                        newProductionProfile.UpdateContentId(cloudProfile.ContentId);
                    }
                });
            }
        }

        /// <summary>
        /// Reached with success true from ProcessQueue, whatever the single upload results were. It
        /// ends the loading state and moves to the last tab. It then reloads the attachments of the
        /// map object referenced by the first selected profile, so the new profiles are drawn.
        /// </summary>
        private void OnUploadComplete(Guid contentId, bool success, string message)
        {
            _importModalContent.LoadingBar.gameObject.SetActive(false);

            if (success)
            {
                Debug.Log("Successfully uploaded all production profiles");
                
                ImportState.Value = State.UploadSuccessful;
                ValidateTabs();
                _importModalContent.SuccessCountText.text = "Successfully uploaded all production profiles.";
                UpdateAssetSummaryUi(AssetSelected);
                
                // This is the position of the last key, so with the four tabs above it gives 3,
                // the upload tab.
                int uploadTabIndex = Tabs.Keys.ToList().IndexOf(Tabs.Keys.Last());
                SetTab(uploadTabIndex);
                
                //Refresh map object to draw uploaded production profiles
                Singleton<ContentManager>.Instance.FindMapObject(SelectedProductionProfiles[0].ReferenceContentId)?.TryLoadAllAttachments();
            }
            else
            {
                Debug.LogError($"Failed to upload the production profiles {message}");
            }
        }

        protected override void ApplyAttributesMapping()
        {
        }

        /// <summary>
        /// Maps each imported key that is also among the available keys onto itself. Keys that are
        /// not available are left unmapped.
        /// </summary>
        protected override void DrawAttributeMap(FeatureCollectionImportModel importObject, List<GeoJSON.Net.Feature.Feature> features, string[] importedKeys,
            string[] availableKeys)
        {
            var keysFound =
                importedKeys.Where(x => KeyExists(x, availableKeys))
                    .ToList();

            foreach (var key in keysFound)
            {
                importObject.MapAttributes(key, key);
            }
        }

        protected override void ClearAttributeMap()
        {
        }

        /// <summary>
        /// Any state from Uploading onwards reports Uploading, and AssetValid reports Editable.
        /// Every other state reports None.
        /// </summary>
        public override PreviewState GetState()
        {
            if (ImportState.Value >= State.Uploading)
            {
                return PreviewState.Uploading;
            }

            if (ImportState.Value == State.AssetValid)
            {
                return PreviewState.Editable;
            }

            return PreviewState.None;
        }

        /// <summary>
        /// Returns 0 before an asset is valid, the editable size of 200 between AssetValid and
        /// Uploading, and the full size on the upload tab. Otherwise the size follows the requested
        /// preview state, and an unknown state throws.
        /// </summary>
        public override float GetSize(PreviewState state)
        {
            if (ImportState.Value < State.AssetValid)
            {
                return 0;
            }

            if (AvailableDataTypes.Contains(DataType.ProductionProfile))
            {
                if (ImportState.Value is >= State.AssetValid and < State.Uploading)
                {
                    return _featurePreviewEditableSize;
                }
            }

            if (_activeTabIndex == UploadTabIndex)
            {
                return _featurePreviewFullSize;
            }

            return state switch
            {
                PreviewState.None => 0,
                PreviewState.Small => _featurePreviewSmallSize,
                PreviewState.Editable => _featurePreviewEditableSize,
                PreviewState.Uploading => _featurePreviewFullSize,
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };
        }
    }
}
