/*
 * Drives a tabbed import modal: it takes data from a file or another import source, lets the user
 * apply coordinates, map attributes, pick a data type and then an asset or a target layer, and
 * uploads the features while showing progress. Subclasses supply the tab indices, the tab
 * dictionary, the allowed data types and the attribute-mapping steps; this base class keeps the
 * shared flow. ValidateTabs derives ImportState from the file, data-type and layer checks, enables
 * the tabs to match, and reselects the active tab, which refreshes the side panel and the Next and
 * Create buttons. ClearAndReset and ClearUi return everything to its empty state.
 * SaveAndDrawContent hands the mapped features to an ImportLoader whose progress and completion
 * feed back into the same UI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Import;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.Core.Watchables;
using Dorvorio.IO;
using Dorvorio.IO.DataSources;
using Dorvorio.IO.utils;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using TMPro;
using DG.Tweening;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Self_Reference_Lib.Unity.RoundedUI;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import
{
    /// <summary>
    /// Abstract base for the import modal contents. A concrete subclass must define every abstract
    /// tab index and the Tabs dictionary, because every tab lookup here is by position in that
    /// dictionary.
    /// </summary>
    public abstract class BaseImportUi : MonoBehaviour
    {
        /// <summary>
        /// Current step of the import, stored as a watchable so other code can react to its
        /// changes. Many checks compare it with &lt; and &gt;=, so the declaration order of State
        /// is part of the logic.
        /// </summary>
        public readonly SWatchable<State> ImportState = new(State.Empty);

        /// <summary>
        /// Backing list for the asset search results shown in MapObjectList. It is cleared by
        /// RefreshMapObjectList and filled by GenerateListFromCosmosItems.
        /// </summary>
        private WatchableList<IMapObjectIdentifier> _cosmosItemWatchableList = new();

        [SerializeField] protected ImportModalContent _importModalContent;

        protected int _activeTabIndex;
        /// <summary>
        /// True once coordinates need no more input. SyncFileValidityUi sets it right away for
        /// valid non-UTM files, SetUtmCoordinatesApplied sets it from the Apply toggle, and
        /// ValidateFileImport requires it for the geometric file types.
        /// </summary>
        protected bool _coordinatesApplied;
        protected DataType _targetDataType;
        protected IImportSource _importSource;
        protected ImportType _importType;
        protected FeatureCollectionImportModel _importModel;

        private bool _isMapObjectListInitiated;
        /// <summary>
        /// When true, selecting the layer tab runs ApplyAttributesMapping first, so mapping changes
        /// reach the model before a layer is picked.
        /// </summary>
        protected bool MapAttributesDirty;
        /// <summary>
        /// The running side-panel width tween. It is kept so that RefreshSidePanelSize can kill it
        /// before starting a new one.
        /// </summary>
        protected Tween _sidePanelTween;
        /// <summary>
        /// Tab index and validity pairs built by ValidateTabs. RefreshNextButton reads them to
        /// decide whether the tab after the active one may be opened.
        /// </summary>
        protected List<(int tabIndex, bool isValid)> _tabIndexValidationPairs;
        /// <summary>
        /// Last search text sent. SearchForAsset uses it to skip repeating the same query.
        /// </summary>
        protected string LatestSearch = "";
        /// <summary>
        /// Id of the newest asset search request. Responses carrying any other id are dropped, so a
        /// slow older reply cannot overwrite newer results.
        /// </summary>
        protected Guid LatestSearchRequestId = Guid.Empty;
        protected UtmZoneData UtmZoneData;
        /// <summary>
        /// Keeps the state-change handler that was added to each sublayer, so a later call can
        /// remove that exact delegate before adding a new one. A fresh lambda would not match the
        /// old one on removal.
        /// </summary>
        private readonly Dictionary<IEditableSublayer, Action> _sublayerStateHandlers = new Dictionary<IEditableSublayer, Action>();

        protected ImportLoader RenderedImportLoader;
        protected CosmosItem AssetSelected;
        protected bool MapObjectListInitialized;
        /// <summary>
        /// Tab the Next button opens. RefreshNextButton recomputes it as the active tab plus one.
        /// </summary>
        protected int NextTabIndex = 0;

        protected LayerInputButton SubLayerButton;
        protected LayerInputButton LayerButton;


        /// <summary>
        /// Import steps in order. The aliases share values with the main names, so for example
        /// PreviewAvailable and ImportDataValid compare equal and one switch cannot list both.
        /// </summary>
        public enum State
        {
            Empty,
            ImportDataValid,
            DataTypeValid,
            AssetSelection,
            AssetValid,
            LayerValid,
            Uploading,
            UploadSuccessful,
            None = Empty,
            PreviewAvailable = ImportDataValid,
            CheckUpload = Uploading,
            ImportCompleted = UploadSuccessful
        }

        #region Variable Getter

        public abstract DataType[] AvailableDataTypes { get; }

        // Tab content indices
        protected abstract int FileTabIndex { get; }
        protected abstract int AttributesTabIndex { get; }
        protected abstract int ProfileTabIndex { get; }
        protected abstract int AssignAssetTabIndex { get; }
        protected abstract int LayerTabIndex { get; }
        protected abstract int UploadTabIndex { get; }

        protected abstract Dictionary<Button, RectTransform> Tabs { get; }
        /// <summary>
        /// Preview widths returned by subclasses from GetSize. The full size leaves a 40 unit
        /// margin plus the upload offset; for example, a base width of 1000 gives 1000 - 40 - 80 =
        /// 880.
        /// </summary>
        protected virtual float _featurePreviewSmallSize => 60;
        protected virtual float _featurePreviewEditableSize => 200;
        protected virtual float _featurePreviewFullSize => ImportModal.BaseSize.x - 40 - _sidePanelUploadOffsetLeft;

        protected virtual float _sidePanelUploadOffsetLeft => 80;
        /// <summary>
        /// The layer tab becomes available as soon as the chosen data type is one this importer
        /// allows.
        /// </summary>
        protected bool LayerSelectionTabValid => DataTypeValid;
        public virtual string DocumentationUrl => "https://wiki.example/spaces/ESD/pages/46596114/Windows+application";

        #endregion

        #region Methods

        #region Abstract Methods's

        protected abstract void ChangeTextImportFileButton();

        protected abstract void InitImportObject();
        public abstract void Reset();
        protected abstract void ApplyAttributesMapping();
        protected abstract void DrawAttributeMap(FeatureCollectionImportModel importObject, List<Feature> features,
            string[] importedKeys, string[] availableKeys);

        protected abstract void ClearAttributeMap();

        #endregion Abstract Methods's


        #region Overrideable Methods's

        /// <summary>
        /// Unknown, the value set on reset, counts as valid only if a subclass lists it in
        /// AvailableDataTypes.
        /// </summary>
        protected bool DataTypeValid => AvailableDataTypes.Contains(_targetDataType);
        /// <summary>
        /// A layer counts only while the data type is still valid, so changing the data type can
        /// invalidate an earlier layer choice.
        /// </summary>
        protected bool LayerValid => DataTypeValid && SelectedLayer != null;
        protected IEditableSublayer SelectedLayer => _selectedLayer;
        protected bool FileImportValid => ValidateFileImport();
        protected IEditableSublayer _selectedLayer;

        /// <summary>
        /// Both arrays follow the enumeration order of Tabs, and that position is the tab index
        /// used everywhere. Each access builds a new array.
        /// </summary>
        protected Button[] TabButtons => Tabs.Keys.ToArray();
        protected RectTransform[] TabContent => Tabs.Values.ToArray();

        public bool HasOpenPopups => _importModalContent.LayerInput.HasOpenPopups;


        public abstract PreviewState GetState();

        public abstract float GetSize(PreviewState state);

        /// <summary>
        /// Wires the tab, Next and go-to buttons. Call it once: each call adds another set of
        /// listeners.
        /// </summary>
        protected void BaseInit()
        {
            ChangeTextImportFileButton();
            _importModalContent.TabsButtonsFader.HiddenAlpha = 0.5f;
            for (int i = 0; i < TabButtons.Length; i++)
            {
                Button tabButton = TabButtons[i];
                // A copy of the loop variable: a C# for loop shares one variable across
                // iterations, so capturing i directly would make every button open the index the
                // loop ended on.
                int tabIndex = i;
                tabButton.onClick.AddListener(() => SetTab(tabIndex));
            }

            _importModalContent.GoToPositionButton.onClick.AddListener(() =>
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.GetModal<ImportModal>().Close());
            _importModalContent.GoToInfoPanelButton.onClick.AddListener(() =>
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.GetModal<ImportModal>().Close());

            // Applies the delayed show of the tab buttons, which OnEnable also uses.
            FixInvisibleTabButtons();

            _importModalContent.NextButton.onClick.AddListener(() => SetTab(NextTabIndex));
        }

        /// <summary>
        /// Styles every part of the modal with the given theme, including the layer buttons when
        /// they exist.
        /// </summary>
        public virtual void SetTheme(IUiStyle style)
        {
            _importModalContent.HomeButton.SetSelectableColors(SelectableStyle.Standard);

            _importModalContent.TabButtonsBg.color = style.UiLight;

            TabButtons.ForEach(b => b.StyleSubElements(style));
            _importModalContent.DataTypeCounter.StyleText(TextType.Regular);

            _importModalContent.AssetLabel.StyleText(TextType.Regular);
            _importModalContent.DataSourceIcon.color = style.IconColor;

            _importModalContent.CreateButton.StyleSelectable(style, DropdownStyle.Regular);
            _importModalContent.NextButton.StyleSelectable(style, DropdownStyle.Regular);

            _importModalContent.LoopingLoadingBar.StyleProgressBarMainColor(style);
            _importModalContent.ProgressLoadingBar.StyleProgressBar(style);
            _importModalContent.ProgressText.StyleText(TextType.Regular);

            _importModalContent.TextTmp.StyleText(TextType.Menu);

            _importModalContent.LightBorders.StyleBorders(style);
            _importModalContent.Icons.StyleIcons(style);
            _importModalContent.DataTypeIcons.StyleIcons(style);


            _importModalContent.FeaturePreviewLayout.SetTheme(style);

            _importModalContent.PanelLine.color = style.UiDark;

            _importModalContent.ImportFileButton.StyleSelectable(style, DropdownStyle.Regular);
            _importModalContent.ImportFileButton.GetComponentInChildren<TextMeshProUGUI>(true).StyleText(TextType.Menu);

            _importModalContent.FileValidIndicator.color = style.UiGreen;
            _importModalContent.FilePathText.StyleText(TextType.Regular);

            _importModalContent.UtmZoneInput.SetTheme(style);
            _importModalContent.DatumInput.SetTheme(style);
            _importModalContent.DepthUnitDropdown.SetTheme(style);

            _importModalContent.LatLongSummaryText.StyleText(TextType.Regular);
            _importModalContent.GeometryTypeText.StyleText(TextType.Regular);

            _importModalContent.ApplyUtmInputToggle.StyleIconToggle(style);
            _importModalContent.ApplyUtmInputToggle.GetComponentInChildren<TMP_Text>(true).StyleText(TextType.Regular);


            _importModalContent.ImportDataType.SetTheme(style);

            _importModalContent.AttrScrollRect.StyleScrollRect(style);

            _importModalContent.LockMappingToggle.StyleSelectable(style, DropdownStyle.Regular);
            _importModalContent.AttributesHintButton.SetSelectableColors(SelectableStyle.Icon);
            _importModalContent.AttributesHint.GetComponent<Image>().color = style.UiDark;


            _importModalContent.LayerInput.SetTheme(style);

            _importModalContent.MapObjectList.SetTheme(style);

            _importModalContent.ClearSearchButton.SetSelectableColors(SelectableStyle.Icon);

            _importModalContent.LoadingBar.StyleProgressBarMainColor(style);


            _importModalContent.ErrorTextTmp.StyleText(TextType.Regular);
            _importModalContent.ErrorMessageScrollView.StyleScrollRect(style);
            _importModalContent.ProfileSetScrollRect.StyleScrollRect(style);

            _importModalContent.FilenameLabel.StyleText(TextType.Regular);

            _importModalContent.MapObjectActionLayout.SetTheme(style);

            if (SubLayerButton != null)
            {
                SubLayerButton.SetTheme(style);
            }

            if (LayerButton != null)
            {
                LayerButton.SetTheme(style);
            }

            _importModalContent.SearchText.StyleText(TextType.Regular);
            // The coordinate indicator is coloured from the file's UTM flag, which generic styling
            // does not know.
            SetCoordinatesIndicator(style);


            // Runs last, so the dimmed text and icons of disabled tabs set by SetTabInteractive
            // are not overwritten by the styling above.
            ValidateTabs();
        }

        /// <summary>
        /// Shows the UTM/geographic indicator only when the source is a file that already has a
        /// validity result. Child 0 is the UTM pill and child 1 the geographic pill: the one that
        /// matches the file gets the active fill and text colours, the other the plain button
        /// colours.
        /// </summary>
        protected void SetCoordinatesIndicator(IUiStyle style)
        {
            // Any non-file source, or a file that has not been checked yet, gives null here and
            // the indicator stays hidden.
            var fileImportValidity = (_importSource as ImportFileSource)?.FileValidity;
            bool hasFile = fileImportValidity != null;
            _importModalContent.CoordinateIndicator.gameObject.SetActive(hasFile);
            if (hasFile)
            {
                bool isUtmActive = fileImportValidity.IsUtmCoordinates;

                var utmR = _importModalContent.CoordinateIndicator.GetChild(0).GetComponent<RoundedRect>();
                var geographicR = _importModalContent.CoordinateIndicator.GetChild(1).GetComponent<RoundedRect>();

                var activeColor = style.UiActivePrimary;
                var disabledColor = style.Button;

                var activeTextColor = style.UiActiveFontColor;
                var disabledTextColor = style.UiMainFontColor;

                utmR.fillColor = isUtmActive ? activeColor : disabledColor;
                utmR.color = Color.white;
                utmR.transform.GetChild(0).GetComponent<Graphic>().color =
                    isUtmActive ? activeTextColor : disabledTextColor;

                geographicR.fillColor = isUtmActive ? disabledColor : activeColor;
                geographicR.color = Color.white;
                geographicR.transform.GetChild(0).GetComponent<Graphic>().color =
                    isUtmActive ? disabledTextColor : activeTextColor;

                // Turns the indicator off and on again after the recolouring, which runs its
                // disable and enable handling once more.
                _importModalContent.CoordinateIndicator.gameObject.SetActive(false);
                _importModalContent.CoordinateIndicator.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Handler of the Apply/Revert toggle. It flips the label, hides the UTM input while
        /// applied, stores the zone and datum chosen in the inputs, and rebuilds the import object
        /// from them.
        /// </summary>
        protected virtual void SetUtmCoordinatesApplied(bool applied)
        {
            _importModalContent.ApplyUtmInputToggle.transform.GetChild(0).GetComponent<Text>().text =
                applied ? "Revert" : "Apply";
            _importModalContent.UtmInputFader.SetVisible(!applied);
            _coordinatesApplied = applied;

            int utmZone = UtmZoneFromUtmZoneInput();
            // The datum dropdown index is used directly as the index into SupportedDatum, so the
            // dropdown options must list the same entries in the same order.
            string datum = DotSpatialGeographicConversions.SupportedDatum[_importModalContent.DatumInput.Dropdown.value];
            UtmZoneData = new UtmZoneData(utmZone, datum);

            // The import object is rebuilt on both apply and revert, so it always matches the
            // current toggle state.
            InitImportObject();
        }

        /// <summary>
        /// Parses the zone field as an integer in the current culture. For example, "5" gives 5,
        /// while an empty or non-numeric field gives -1.
        /// </summary>
        protected int UtmZoneFromUtmZoneInput()
        {
            if (int.TryParse(_importModalContent.UtmZoneInput.InputField.text,
                NumberStyles.Integer, CultureInfo.CurrentCulture, out int utmZone))
            {
                return utmZone;
            }

            return -1;
        }

        /// <summary>
        /// Shows one tab: the chosen button gets the Standard colours and the others Regular, and
        /// only the matching content object stays active. It then does the work tied to the tab
        /// being entered and refreshes the side panel, Create and Next buttons. An index outside
        /// the range leaves every content object hidden.
        /// </summary>
        protected void SetTab(int tabIndex)
        {
            this._activeTabIndex = tabIndex;
            for (int i = 0; i < TabButtons.Length; i++)
            {
                Button button = TabButtons[i];
                var style = i == tabIndex ? SelectableStyle.Standard : SelectableStyle.Regular;
                button.SetSelectableColors(style);
            }

            for (int i = 0; i < TabContent.Length; i++)
            {
                TabContent[i].gameObject.SetActive(i == tabIndex);
            }

            // Dirty attribute mappings are applied before the layer tab shows, so the layer step
            // works on the mapped features.
            if (tabIndex == LayerTabIndex && MapAttributesDirty)
                ApplyAttributesMapping();

            // Entering the asset tab refreshes the list, so search results loaded while the tab
            // was hidden are drawn.
            if (tabIndex == AssignAssetTabIndex)
            {
                _importModalContent.MapObjectList.TryRefresh();
            }

            _importModalContent.LoopingLoadingBar.gameObject.SetActive(false);
            RefreshSidePanelSize();

            RefreshCreateButtonEnabled();
            RefreshNextButton();
        }


        /// <summary>
        /// Enables or disables one tab button and dims its text to half alpha when it is disabled.
        /// The first child Image takes the text colour with the same alpha, so icon and label stay
        /// in step.
        /// </summary>
        protected void SetTabInteractive(int tabIndex, bool interactive)
        {
            Button b = Tabs.Keys.ToArray()[tabIndex];
            b.interactable = interactive;
            var text = b.GetComponentInChildren<TMP_Text>(true);
            text.color = text.color.Alpha(interactive ? 1f : 0.5f);
            var image = b.GetComponentInChildren<Image>();
            if (image)
            {
                image.color = text.color.Alpha(interactive ? 1f : 0.5f);
            }
        }

        /// <summary>
        /// Recomputes which tabs may be opened, moves ImportState forward as far as the checks
        /// allow, and reselects the active tab so the rest of the UI follows.
        /// </summary>
        protected virtual void ValidateTabs()
        {
            var isFileImportValid = ValidateFileImport();
            var isLayerSelectionTabValid = LayerSelectionTabValid;
            // The upload tab opens only once an upload has started, meaning Uploading or
            // UploadSuccessful.
            var isSaveButtonEnabled = ImportState.Value >= State.Uploading;

            _tabIndexValidationPairs =
                new List<(int tabIndex, bool isValid)>
                {
                    (FileTabIndex, true),
                    (AttributesTabIndex, isFileImportValid),
                    (AssignAssetTabIndex, DataTypeValid),
                    (LayerTabIndex, isLayerSelectionTabValid),
                    (UploadTabIndex, isSaveButtonEnabled),
                };
            //Invalidate as tabs are invalidated
            foreach (var tabValidationPair in _tabIndexValidationPairs)
            {
                // A subclass that has no tab for a step returns -1 as its index, and that entry is
                // skipped.
                if (tabValidationPair.tabIndex != -1)
                {
                    SetTabInteractive(tabValidationPair.tabIndex, tabValidationPair.isValid);
                }
            }

            // Only set back state if it hasn't uploaded
            if ((int)ImportState.Value <= (int)State.LayerValid)
            {
                var state = ImportState.Value;
                if (isFileImportValid) state = State.ImportDataValid;
                if (DataTypeValid) state = State.DataTypeValid;
                if (LayerValid) state = State.LayerValid;
                ImportState.Value = state;
            }

            // Reapplying the active tab refreshes the side panel, the Next button and the Create
            // button from the new pairs and state.
            SetTab(_activeTabIndex);
        }

        /// <summary>
        /// Tells whether the import source holds usable data. Geometric and surface files also need
        /// their coordinates applied, while attachments and production profiles only need valid
        /// data. Without a source the result is false.
        /// </summary>
        protected bool ValidateFileImport()
        {
            if (_importSource == null)
                return false;

            switch (_importType)
            {
                case ImportType.File:
                {
                    ImportFileType importFileType = ((ImportFileSource)_importSource).FileType;
                    switch (importFileType)
                    {
                        case ImportFileType.ShapeFile:
                        case ImportFileType.GeoJson:
                        case ImportFileType.Json:
                        case ImportFileType.Las:
                        case ImportFileType.Surface:
                        case ImportFileType.Unknown:
                            return _importSource.DataValid && _coordinatesApplied;

                        case ImportFileType.Attachment:
                        case ImportFileType.ProductionProfile:
                            return _importSource.DataValid;
                        // A file type not listed here is logged and ends as invalid.
                        default:
                            Debug.LogError("ImportFileType not handled");
                            break;
                    }

                    break;
                }
                case ImportType.GenericFeature:
                case ImportType.DeepLink:
                    return _importSource.DataValid;
                default:
                    // An import type this switch does not know, None included, throws here.
                    throw new ArgumentOutOfRangeException(nameof(_importType), _importType, "ImportType not handled");
            }

            return false;
        }

        /// <summary>
        /// Opens the import dialog, resetting all paremters within.
        /// </summary>
        public virtual void OpenAndInitFileImport(MapObject selectedMapObject = null)
        {
            // Disposes of any earlier source and clears the UI first, so no handler or state of a
            // previous file carries over.
            ClearAndReset();
            var fileSource = new ImportFileSource();
            _importSource = fileSource;
            // File checks report back through SyncFileValidityUi, which fills the file tab and
            // starts the import object.
            fileSource.OnFileValidityUpdated += SyncFileValidityUi;
            _importModalContent.ImportTabButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Fills the file tab from a validity result and starts the import object when the file
        /// type allows it. A null result means the file choice was canceled, and then the whole
        /// import is reset.
        /// </summary>
        protected virtual void SyncFileValidityUi(FileImportValidity validity)
        {
            if (validity == null)
            {
                ClearAndReset();
                _importModalContent.FilePathText.text = "File import was canceled";
                _importModalContent.FileValidIndicator.gameObject.SetActive(false);
                ValidateTabs();
                return;
            }
            
            // Clears the earlier file's fields and puts the UTM toggle back to its default,
            // without dropping the source that is being reported.
            ClearUi();

            ImportFileType importFileType = ((ImportFileSource)_importSource).FileType;
            var utmCoordinates = validity.IsUtmCoordinates;
            switch (importFileType)
            {
                case ImportFileType.ShapeFile:
                case ImportFileType.GeoJson:
                case ImportFileType.Json:
                case ImportFileType.Las:
                case ImportFileType.Unknown:
                    // A fixed default zone and datum, so the import object can be built before the
                    // user enters any UTM values.
                    UtmZoneData = new UtmZoneData(32, "ED50");
                    // A file that could not be read has no data to build the import object from.
                    if (validity.IsValid)
                        InitImportObject();
                    break;
                case ImportFileType.Attachment:
                case ImportFileType.ProductionProfile:
                    InitImportObject();
                    break;
                case ImportFileType.Surface:
                    // A UTM surface waits for the Apply toggle, which sets the zone and calls
                    // InitImportObject. A non-UTM surface is built here with the default zone
                    // data.
                    if (!utmCoordinates)
                    {
                        UtmZoneData = new UtmZoneData(32, "ED50");
                        InitImportObject();
                    }

                    break;
            }

            // Each path of a multi-file import goes on its own line.
            _importModalContent.FilePathText.text = string.Join("\n", validity.FilePath);
            _importModalContent.NumberOfEntriesText.text = validity.NumberOfEntries + " entries";
            _importModalContent.GeometryTypeText.text = "Geometry: " + validity.GeometryType;
            _importModalContent.CoordinateSystemWktText.text = "Coordinate System:\n" + validity.CoordinateSystemWKT;

            _importModalContent.FileValidIndicator.gameObject.SetActive(validity.IsValid);


            // A valid geographic file needs no conversion, so it counts as applied right away. A
            // UTM file waits for the Apply toggle. For example, IsValid true with IsUtmCoordinates
            // false gives true. This value is set after the InitImportObject call above, so during
            // that call it is still false from ClearUi.
            _coordinatesApplied = validity.IsValid && !utmCoordinates;
            _importModalContent.UtmInputContent.gameObject.SetActive(utmCoordinates);
            _importModalContent.ApplyUtmInputToggle.gameObject.SetActive(utmCoordinates);
            // The Apply toggle starts out non-interactive, so on its own this method never enables
            // Apply for a UTM file.
            _importModalContent.ApplyUtmInputToggle.interactable = false;

            SetCoordinatesIndicator(ApplicationSettings.Theme.UiStyle);

            // The layer input shows the part of the first path after its last '/'. For example,
            // "data/wells/a.geojson" gives "a.geojson".
            _importModalContent.LayerInput.SetFileName(validity.FilePath[0].Split('/').Last());

            
            ValidateTabs();
        }


        /// <summary>
        /// Returns the whole import to its start: it empties the search results, disposes of and
        /// drops the source, and resets model, data type, state, asset and layer buttons, then
        /// clears the UI.
        /// </summary>
        protected virtual void ClearAndReset()
        {
            Debug.Log("ClearAndReset");
            RefreshMapObjectList();
            // The source is disposed of before the field is nulled, so any file handles or
            // handlers it holds are released.
            _importSource?.Dispose();
            _selectedLayer = null;

            _importSource = null;
            _importModel = null;
            _targetDataType = DataType.Unknown;
            ImportState.Value = State.Empty;
            AssetSelected = null;
            LatestSearch = "";

            // The layer buttons are built per upload by InitializeLayerInputButton, so they are
            // destroyed here. The fields keep their values until Unity destroys the objects.
            if (SubLayerButton != null)
                Destroy(SubLayerButton.gameObject);
            if (LayerButton != null)
                Destroy(LayerButton.gameObject);

            ClearUi();
        }

        /// <summary>
        /// Resets every input and indicator of the modal to its default, goes back to the first
        /// tab, and detaches the progress loader. It keeps the source, model and ImportState, so
        /// SyncFileValidityUi can call it while a file is loading.
        /// </summary>
        protected virtual void ClearUi()
        {
            foreach (TMP_Text text in new TMP_Text[]
                     {
                         _importModalContent.FilePathText, _importModalContent.NumberOfEntriesText,
                         _importModalContent.GeometryTypeText, _importModalContent.CoordinateSystemWktText,
                         _importModalContent.MappingStatusText
                     })
            {
                text.text = string.Empty;
            }

            _importModalContent.UtmZoneInput.InputField.text = string.Empty;
            _importModalContent.UtmZoneInput.gameObject.SetActive(true);
            _coordinatesApplied = false;
            // The listeners are removed before isOn is set to false, so the reset does not fire
            // SetUtmCoordinatesApplied. The handler is added again afterwards so the user's later
            // clicks reach it.
            _importModalContent.ApplyUtmInputToggle.onValueChanged.RemoveAllListeners();
            _importModalContent.ApplyUtmInputToggle.isOn = false;
            _importModalContent.ApplyUtmInputToggle.onValueChanged.AddListener(SetUtmCoordinatesApplied);
            _importModalContent.DatumInput.Dropdown.value = 0;
            _importModalContent.DepthUnitDropdown.Dropdown.value = 0;
            _importModalContent.ApplyUtmInputToggle.GetComponentInChildren<TextMeshProUGUI>(true).text = "Apply";
            _importModalContent.ApplyUtmInputToggle.interactable = true;
            _importModalContent.ApplyUtmInputToggle.gameObject.SetActive(false);
            _importModalContent.UtmInputFader.Show();
            UtmZoneData = null;
            _importModalContent.CoordinateIndicator.gameObject.SetActive(false);
            _importModalContent.FileValidIndicator.gameObject.SetActive(false);
            _importModalContent.UtmInputContent.gameObject.SetActive(false);
            _importModalContent.AttributesHint.HideImmediate();
            _importModalContent.MappingErrorText.gameObject.SetActive(false);
            _importModalContent.ErrorTextTmp.text = string.Empty;
            _importModalContent.ItemInputFieldSearch.text = string.Empty;
            _importModalContent.ProfileItemInputFieldSearch.text = string.Empty;
            _importModalContent.ProdProfileInputContent.gameObject.SetActive(false);
            _importModalContent.AssetLoadingBar.gameObject.SetActive(false);
            _importModalContent.ItemInputFieldSearch.text = string.Empty;
            _importModalContent.ProfileItemInputFieldSearch.text = string.Empty;
            _importModalContent.MapObjectActionLayout.gameObject.SetActive(false);
            
            // The first tab depends on the import type. SetTab also refreshes the panel and
            // buttons for that tab.
            SetFirstTab();

            _importModalContent.ImportDataType.DropdownTmp.value = 0;

            ValidateTabs();
            RefreshSidePanelSize();
            ClearAttributeMap();

            // The preview list is emptied, and SubscribeLoader(null) stops any running loader from
            // updating the progress UI.
            ClearPreviewItems();
            SubscribeLoader(null);
        }

        protected void ClearPreviewItems()
        {
            _importModalContent.FeaturePreviewLayout.ClearLayout();
        }

        /// <summary>
        /// Chooses the start tab by import type: file imports, and None, start on tab 0;
        /// generic-feature and deep-link imports start on tab 1.
        /// </summary>
        protected void SetFirstTab()
        {
            int GetIndex()
            {
                switch (_importType)
                {
                    case ImportType.None:
                    case ImportType.File:
                        return 0;
                    case ImportType.GenericFeature:
                    case ImportType.DeepLink:
                        return 1;
                    default:
                        throw new ArgumentOutOfRangeException($"ImportType: {_importType} is missing");
                }
            }

            SetTab(GetIndex());
        }

        /// <summary>
        /// Starting a file import always begins a fresh import session.
        /// </summary>
        protected virtual void ImportFile()
        {
            OpenAndInitFileImport();
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Shows "current/total" while the progress values are valid, otherwise an empty label. It
        /// then counts the loader's features that finished well and those that failed, and shows
        /// the failed count and icon only when at least one failed; for example, 7 done and 2
        /// failed show "7 uploaded successfully" and "2 failed".
        /// </summary>
        protected void RefreshProgressUi(LoadingProgress progress)
        {
            _importModalContent.ProgressText.text =
                progress.HasValidValues ? $"{progress.CurrentCount}/{progress.TotalCount}" : string.Empty;

            if (RenderedImportLoader == null)
            {
                return;
            }

            var successfulImports = RenderedImportLoader.Features.Count(f => f.FinishedSuccessfully);
            _importModalContent.SuccessCountText.text = $"{successfulImports} uploaded successfully";

            var failedImports = RenderedImportLoader.Features.Count(f => f.Failed);
            bool hasFailedImports = failedImports > 0;
            _importModalContent.FailedIcon.gameObject.SetActive(hasFailedImports);
            _importModalContent.FailedCountText.gameObject.SetActive(hasFailedImports);
            _importModalContent.FailedCountText.text = $"{failedImports} failed";
        }

        /// <summary>
        /// Makes the given loader the one whose progress drives the UI, moving the progress handler
        /// off the previous loader first, so that a finished or replaced upload can no longer write
        /// to the labels. Passing null only detaches.
        /// </summary>
        protected void SubscribeLoader(ImportLoader loader)
        {
            // make sure it updates from 0
            _importModalContent.ProgressLoadingBar.speed = 0;

            if (RenderedImportLoader != null)
            {
                RenderedImportLoader.LoadingProgress.OnChanged -= RefreshProgressUi;
            }

            RenderedImportLoader = loader;

            if (loader != null)
            {
                loader.LoadingProgress.OnChanged += RefreshProgressUi;
                // Draws the loader's current progress at once instead of waiting for its next
                // change.
                RefreshProgressUi(loader.LoadingProgress.Value);
            }
        }

        /// <summary>
        /// Applies ImportState to the whole modal: side panel width, data type icons and count,
        /// preview interactivity, upload mode, dimming after success, the Create button and the
        /// loading bar. Some states then start the matching next step.
        /// </summary>
        protected void SyncState()
        {
            var state = ImportState.Value;

            var isUploading = state == State.Uploading;
            var isFileImportValid = FileImportValid;
            RefreshSidePanelSize(true);

            if (isFileImportValid && DataTypeValid)
            {
                // Update icons  
                foreach (var icon in _importModalContent.DataTypeIcons)
                {
                    icon.sprite = _targetDataType.Sprite();
                }

                RefreshObjectCountVisuals();
            }

            // The preview accepts input only from DataTypeValid through Uploading. For example,
            // ImportDataValid does not, and UploadSuccessful does not either.
            bool previewBlocksRaycasts = state is >= State.DataTypeValid and <= State.Uploading;
            _importModalContent.PreviewCanvasGroup.blocksRaycasts = previewBlocksRaycasts;
            _importModalContent.PreviewCanvasGroup.interactable = previewBlocksRaycasts;
            SetIsUploading(isUploading);

            // After a successful upload the mapping and input groups are locked and shown at half
            // alpha.
            bool isInteractable = state != State.UploadSuccessful;

            foreach (var element in new[]
                     { _importModalContent.AttributeMapContent.GetComponent<CanvasGroup>(), _importModalContent.ImportContentInputGroup})
            {
                element.interactable = isInteractable;
                element.alpha = isInteractable ? 1f : 0.5f;
            }

            _importModalContent.DataTypeCounter.transform.parent.gameObject.SetActive(DataTypeValid &&
                                                                                      state < State.Uploading);

            RefreshCreateButtonEnabled();

            _importModalContent.CreateButtonSpaceOccupant.gameObject.SetActive(state >= State.LayerValid);
            _importModalContent.TabButtonsBg.gameObject.SetActive(state < State.Uploading);

            var isShowingLoadingBar = state >= State.Uploading;
            _importModalContent.LoopingLoadingBar.gameObject.SetActive(isShowingLoadingBar);
            _importModalContent.ProgressText.gameObject.SetActive(isShowingLoadingBar);

            _importModalContent.SuccessCountText.transform.parent.gameObject.SetActive(state ==
                State.UploadSuccessful);
            
            switch (state)
            {
                case State.Empty:
                    // An empty state resets the whole import. ClearAndReset also sets ImportState
                    // to Empty again.
                    ClearAndReset();
                    break;
                // An import of one data type (surfaces) goes straight to data type handling,
                // because the data type is fixed and needs no dropdown choice.
                case State.ImportDataValid when AvailableDataTypes.Length == 1:
                // Choosing an asset also runs the data type step, so the model and layer list
                // follow the asset choice.
                case State.AssetValid:
                    OnInputDataTypeChanged();
                    break;
                case State.ImportDataValid:
                case State.DataTypeValid:
                case State.AssetSelection:
                case State.LayerValid:
                case State.Uploading:
                case State.UploadSuccessful:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        /// <summary>
        /// Reads the chosen data type, applies it to the import model, and sets up the layer picker
        /// and attribute map for it. It does nothing until a model exists, and it stops once the
        /// chosen type is not allowed.
        /// </summary>
        protected void OnInputDataTypeChanged()
        {
            if (_importModel == null)
            {
                return;
            }

            // An import of one data type takes it without a dropdown choice.
            if (AvailableDataTypes.Length == 1)
            {
                _targetDataType = AvailableDataTypes[0];
            }
            else
            {
                // Index 0 of the dropdown is a placeholder and gives Unknown; any other index n
                // selects AvailableDataTypes[n - 1]. For example, value 2 picks the second allowed
                // data type.
                _targetDataType = _importModalContent.ImportDataType.DropdownTmp.value > 0
                    ? AvailableDataTypes[_importModalContent.ImportDataType.DropdownTmp.value - 1]
                    : DataType.Unknown;
            }

            if (!DataTypeValid)
                return;
            switch (_importType)
            {
                case ImportType.File:
                {
                    ImportFileType importFileType = ((ImportFileSource)_importSource).FileType;
                    switch (importFileType)
                    {
                        case ImportFileType.ShapeFile:
                        case ImportFileType.GeoJson:
                        case ImportFileType.Json:
                        case ImportFileType.Las:
                            // Geometric file types use the one-argument SetDataType; attachments,
                            // profiles, surfaces and unknown files pass false as the second
                            // argument.
                            _importModel.SetDataType(_targetDataType);
                            break;
                        case ImportFileType.Attachment:
                        case ImportFileType.ProductionProfile:
                        case ImportFileType.Surface:
                        case ImportFileType.Unknown:
                            _importModel.SetDataType(_targetDataType, false);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(importFileType), importFileType,
                                "ImportFileType not handled");
                    }

                    break;
                }
                case ImportType.None:
                case ImportType.GenericFeature:
                case ImportType.DeepLink:
                    _importModel.SetDataType(_targetDataType);
                    break;
                default:
                    _importModel.SetDataType(_targetDataType);
                    break;
            }

            _importModalContent.LayerInput.ClearSelection();
            if (!DataTypeValid) return;
            _importModalContent.LayerInput.SetSelectionType(ListSelectionInput.SelectionType.Single);

            // The layer picker lists only writable data sources and only layers of the chosen data
            // type, and allows a single selection.
            _importModalContent.LayerInput.Init(new LayersLayout.Settings
            {
                ShowFavourite = false,
                ShowOptions = false,
                ShowCreateDrawers = true,
                ShowLoading = true,
                AvailableDataTypes = AvailableDataTypes,
                RestrictDataTypeSelection = true,
                RestrictedDataType = _targetDataType,
                DataSourceFilter = LayersLayout.Settings.FilterOnlyWrite
            });


            // When Wells is an allowed data type, the map is drawn from keys alone with no sample
            // features and the mapping is not applied here. Other importers draw the map from the
            // imported features and apply the mapping at once.
            if (AvailableDataTypes.Contains(DataType.Wells))
            {
                DrawAttributeMap(_importModel, new List<Feature>(), _importModel.ImportKeys, _importModel.DataTypeKeys);
            }
            else
            {
                ClearAttributeMap();
                DrawAttributeMap(_importModel, _importModel.ImportedCollection.Features, _importModel.ImportKeys,
                    _importModel.DataTypeKeys);
                ApplyAttributesMapping();
            }

            // Moves the state forward now that the data type is set.
            ValidateTabs();
        }

        /// <summary>
        /// Writes the count label above the preview, with its wording based on the state, followed
        /// by the data type name. In the early states it shows included entries, plus the total
        /// when they differ; for example, 8 of 10 included gives "8/10" before the name.
        /// </summary>
        protected void RefreshObjectCountVisuals()
        {
            if (_importModel != null)
            {
                string text = string.Empty;
                switch (ImportState.Value)
                {
                    case State.Empty:
                    case State.ImportDataValid:
                    case State.DataTypeValid:
                    case State.LayerValid:
                        text = _importModel.IncludedEntryCount.ToString();
                        if (_importModel.IncludedEntryCount != _importModel.EntryCount)
                            text += $"/{_importModel.EntryCount}";
                        break;
                    case State.AssetSelection:
                    case State.AssetValid:
                        text = $"Asset selected with {_importModel.EntryCount} entries";
                        break;
                    case State.Uploading:
                        text = $"Uploading {_importModel.IncludedEntryCount}";
                        break;
                    case State.UploadSuccessful:
                        text = $"Successfully uploaded {_importModel.IncludedEntryCount}";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                _importModalContent.DataTypeCounter.text =
                    $"{text} {_targetDataType.Name(false, _importModel.EntryCount).Capitalize()}:";
                // The Create button depends on the included count, so it is refreshed with the
                // label.
                RefreshCreateButtonEnabled();
            }
        }

        /// <summary>
        /// Resizes the side panel to the width the subclass gives for the current preview state,
        /// and pushes that state to every remapped feature. Pass false to jump straight to the
        /// width instead of animating it.
        /// </summary>
        protected void RefreshSidePanelSize(bool tween = true)
        {
            var previewState = GetState();
            var targetWidth = GetSize(previewState);
            if (_importModel?.RemappedFeatures?.HasContent() == true)
            {
                foreach (var feature in _importModel.RemappedFeatures)
                {
                    feature.PreviewState.Value = previewState;
                }
            }

            // While no asset is chosen and nothing has uploaded, the asset summary is hidden and
            // the layer labels follow LayerValid.
            if (AssetSelected == null && ImportState.Value <= State.Uploading)
            {
                EnableAssetSummaryUi(false);
                RefreshSelectedLayerUi();
            }

            bool sidePanelVisible = targetWidth > 0;
            // A visible panel is shown before the tween, so it can be seen growing; a hidden one
            // is deactivated only when the tween completes.
            if (sidePanelVisible)
            {
                _importModalContent.SidePanel.gameObject.SetActive(true);
                _importModalContent.LoadingBar.gameObject.SetActive(false);
            }

            _importModalContent.SidePanel.anchoredPosition =
                Vector2.left * (previewState == PreviewState.Uploading ? _sidePanelUploadOffsetLeft : 0);

            // The previous tween is killed so that two tweens do not write the width at once.
            _sidePanelTween?.Kill();
            _sidePanelTween = DOTween.To(() => _importModalContent.SidePanel.Width(),
                    x =>
                    {
                        // The tab area shrinks from the right by exactly the panel width, so the
                        // two never overlap.
                        _importModalContent.TabsContainer.offsetMax = Vector2.left * x;
                        _importModalContent.SidePanel.sizeDelta = Vector2.right * x;
                    },
                    targetWidth, tween ? .2f : 0)
                .OnComplete(() =>
                {
                    if (!sidePanelVisible)
                    {
                        _importModalContent.SidePanel.gameObject.SetActive(false);
                    }
                });
        }

        /// <summary>
        /// Shows the Next button only when the tab after the active one is listed in the validation
        /// pairs and is valid. Without pairs, before the first ValidateTabs, it is hidden.
        /// </summary>
        protected virtual void RefreshNextButton()
        {
            if (_tabIndexValidationPairs == null || _tabIndexValidationPairs.Count == 0)
            {
                _importModalContent.NextButton.gameObject.SetActive(false);
                return;
            }

            NextTabIndex = _activeTabIndex + 1;
            if (NextTabIndex == TabButtons.Length - 2) // 2 reserved for next and save button
            {
                _importModalContent.NextButton.gameObject.SetActive(false);
            }

            // FirstOrDefault returns (0, false) when nothing matches, so the tabIndex check below
            // tells a real entry from that default.
            var pair = _tabIndexValidationPairs.FirstOrDefault(pair => pair.tabIndex == NextTabIndex);

            if (pair.tabIndex == NextTabIndex && pair.isValid)
                _importModalContent.NextButton.gameObject.SetActive(true);
            else
                _importModalContent.NextButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the layer labels only once a layer is valid. From Uploading on, the labels are
        /// left as they are.
        /// </summary>
        protected void RefreshSelectedLayerUi()
        {
            if (ImportState.Value >= State.Uploading)
            {
                return;
            }

            _importModalContent.DataSourceLabel.transform.parent.gameObject.SetActive(LayerValid);
            _importModalContent.SubLayerLabel.transform.parent.gameObject.SetActive(LayerValid);
        }

        /// <summary>
        /// The tab buttons need the delayed show each time the modal is enabled.
        /// </summary>
        private void OnEnable()
        {
            FixInvisibleTabButtons();
        }

        /// <summary>
        /// Hides the tab buttons and, one frame later, shows them again at full alpha and forces a
        /// layout rebuild of their container, so the buttons are laid out and drawn after
        /// activation.
        /// </summary>
        public void FixInvisibleTabButtons()
        {
            _importModalContent.TabsButtonsFader.gameObject.SetActive(false);
            InputHandler.Instance.CallNextFrame(() =>
            {
                _importModalContent.TabsButtonsFader.gameObject.SetActive(true);
                _importModalContent.TabsButtonsFader.ShowImmediate();
                LayoutRebuilder.ForceRebuildLayoutImmediate(_importModalContent.TabsButtonsFader.RectTr());
            }, 1);
        }

        /// <summary>
        /// While uploading, the Create button and both tab faders are hidden; once the upload ends
        /// they show again.
        /// </summary>
        protected void SetIsUploading(bool isUploading)
        {
            _importModalContent.CreateButton.gameObject.SetActive(!isUploading);
            _importModalContent.TabsButtonsFader.SetVisible(!isUploading);
            _importModalContent.TabsContentFader.SetVisible(!isUploading);
        }

        /// <summary>
        /// Exact, case-sensitive match of the key against the list.
        /// </summary>
        protected bool KeyExists(string keyToMap, string[] availableKeys)
        {
            return availableKeys.Contains(keyToMap);
        }

        /// <summary>
        /// Stores the layer picked in the layer list and copies its data source and layer names
        /// into the summary labels. Picks made while a tab before the layer tab is active are
        /// ignored. A null layer clears the choice but leaves the labels as they were.
        /// </summary>
        protected void LayerSelectedChanged(SubLayerItem layer)
        {
            if (_activeTabIndex < LayerTabIndex)
                return;
            _selectedLayer = layer != null ? layer.Layer : null;

            bool hasLayer = layer != null;
            Debug.Log($"LayerSelectedChanged: hasLayer: {hasLayer}");

            if (hasLayer)
            {
                _importModalContent.DataSourceLabel.text = layer.DataSource.Name;
                _importModalContent.DataSourceIcon.sprite = layer.DataSource.Icon;
                _importModalContent.SubLayerLabel.text = layer.Layer.Name;
            }

            // A layer change can make LayerValid true or false, so the state and tabs are checked
            // again.
            ValidateTabs();
            RefreshSelectedLayerUi();
        }

        /// <summary>
        /// Rebuilds the preview from the remapped features. With the flag set, only included and
        /// valid features are shown, as during upload.
        /// </summary>
        protected void DrawObjectPreview(bool excludeInvalidAndExcluded = false)
        {
            ClearPreviewItems();
            try
            {
                if (excludeInvalidAndExcluded)
                {
                    var toShow = _importModel.RemappedFeatures.Where(f => f.Include.Value && f.IsValid);
                    _importModalContent.FeaturePreviewLayout.InitLayout(toShow);
                }
                else
                {
                    _importModalContent.FeaturePreviewLayout.InitLayout(_importModel.RemappedFeatures);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown after the message, so the caller still sees the
                // failure. The side panel is then not resized.
                Console.WriteLine("Error in DrawObjectPreview, amount of vertices is greater than 65000");
                throw;
            }

            RefreshSidePanelSize();
        }


        #region Save Methods

        /// <summary>
        /// Starts the upload: it moves to the upload tab, sets Uploading, shows only the features
        /// that will be sent, and starts an ImportLoader on the selected layer with the mapped
        /// features.
        /// </summary>
        protected virtual void SaveAndDrawContent()
        {
            // The upload needs either a chosen layer or a valid asset choice.
            if (SelectedLayer == null && ImportState.Value != State.AssetValid)
            {
                Debug.LogError("Selected layer is null");
                return;
            }

            SetTab(UploadTabIndex);

            ImportState.Value = State.Uploading;

            DrawObjectPreview(true);

            var loader = new ImportLoader(SelectedLayer, _importModel.GetMappedCollection().Features.ToArray());

            // Each included feature gets the loader of the feature with the same Id, so its
            // preview row can show its own progress. A feature with no match gets null.
            foreach (var importModel in _importModel.RemappedFeatures)
            {
                if (importModel.Include)
                {
                    var featureLoader = loader.Features.FirstOrDefault(l => l.Id.Equals(importModel.Id));
                    importModel.Loader.Value = featureLoader;
                }
            }

            // CheckFinishImport runs when every feature has finished or failed, and it disposes of
            // the loader.
            loader.AllFinished.OnTrue += () => { CheckFinishImport(loader); };
            SubscribeLoader(loader);
            // Builds the read-only layer buttons in the side panel for the layer now being
            // uploaded to.
            InitializeLayerInputButton();
        }

        /// <summary>
        /// Reports the loader's result as a popup. Only if this loader is still the one the UI
        /// shows does it mark the import successful and open the last tab; a loader replaced in the
        /// meantime is only disposed of.
        /// </summary>
        protected void CheckFinishImport(ImportLoader importLoader)
        {
            UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(importLoader.GetStatusMessage());

            // Update UI after all features have been uploaded/tried to.
            if (RenderedImportLoader == importLoader)
            {
                ImportState.Value = State.UploadSuccessful;
                ValidateTabs();

                // Position of the last key in Tabs, which is the upload tab in the dictionary
                // order.
                var uploadTabIndex = TabButtons.ToList().IndexOf(Tabs.Keys.Last());
                SetTab(uploadTabIndex);
            }

            importLoader.Dispose();
        }

        #endregion

        /// <summary>
        /// Sets up the asset list once on the shared result list, with single selection. Later
        /// calls do nothing.
        /// </summary>
        protected void InitializeMapObjectList()
        {
            if (_isMapObjectListInitiated)
            {
                return;
            }

            MapObjectList.Settings settings = new(
                MapObjectList.Type.SingleSelection, true, false, true, false);

            _importModalContent.MapObjectList.Init(_cosmosItemWatchableList, settings);

            _isMapObjectListInitiated = true;
        }

        /// <summary>
        /// Empties the search results and redraws the list.
        /// </summary>
        private void RefreshMapObjectList()
        {
            _cosmosItemWatchableList.Clear();
            _importModalContent.MapObjectList.TryRefresh();
        }

        /// <summary>
        /// Passes the first selected asset on. Nothing happens when no list selection exists, and
        /// an empty selection passes nothing.
        /// </summary>
        protected void MapObjectListAssetSelected()
        {
            if (_importModalContent.MapObjectList != null &&
                _importModalContent.MapObjectList.SelectedMapObjects == null)
            {
                return;
            }

            IMapObjectIdentifier[] array = _importModalContent.MapObjectList.SelectedMapObjects.ToArray();
            if (array.Length > 0)
            {
                AssetSelectedChanged(array[0] as CosmosItem);
            }
        }

        /// <summary>
        /// A null asset goes back to AssetSelection and clears the choice; a non-null one sets
        /// AssetValid and fills the asset summary. In both cases the panel, Create button and tabs
        /// are refreshed.
        /// </summary>
        protected virtual void AssetSelectedChanged(CosmosItem asset)
        {
            if (asset == null)
            {
                ImportState.Value = State.AssetSelection;
                AssetSelected = null;
            }
            else
            {
                ImportState.Value = State.AssetValid;
                AssetSelected = asset;
                RefreshAssetSelectedUi(AssetSelected);
            }

            RefreshSidePanelSize();
            RefreshCreateButtonEnabled();
            ValidateTabs();
        }

        protected virtual void RefreshAssetSelectedUi(CosmosItem item)
        {
            if (item != null)
            {
                EnableAssetSummaryUi(false);
                UpdateAssetSummaryUi(item);
            }
        }
        

        /// <summary>
        /// Builds a data source button with the target sublayer's button inside it at the top of
        /// the side panel, finding both by matching names with the summary labels. It then shows
        /// the map object actions for the chosen asset once that sublayer has loaded.
        /// </summary>
        protected void InitializeLayerInputButton()
        {
            LayersLayout.Settings settings = new()
            {
                ShowFavourite = false, ShowOptions = true, ShowCreateDrawers = false, ShowLoading = true,
                AvailableDataTypes = DataTypeExtensions.All, RestrictDataTypeSelection = false, RestrictedDataType = 0
            };

            IEditableDataSource editableDataSource = null;
            Singleton<DataManager>.Instance.DataSources.ForEach(dataSource =>
            {
                // Names are compared exactly; if several sources share the label's name, the last
                // match in the loop is kept.
                if (dataSource.Name == _importModalContent.DataSourceLabel.text)
                {
                    editableDataSource = dataSource;
                }
            });

            LayerButton = Instantiate(_importModalContent.LayerInputButtonPrefab, _importModalContent.SidePanel);
            LayerButton.transform.SetAsFirstSibling();
            LayerButton.InitDataSource(editableDataSource, settings);

            editableDataSource.SubLayers.ForEach(sublayer =>
            {
                if (sublayer.Name == _importModalContent.SubLayerLabel.text)
                {
                    SubLayerButton =
                        Instantiate(_importModalContent.LayerInputButtonPrefab, LayerButton.SubContainer);
                    // The sub-button scale is set to one after instantiating it inside the new
                    // parent.
                    SubLayerButton.RectTr.localScale = Vector3.one;
                    SubLayerButton.InitLayer(editableDataSource, sublayer, settings);
                    SubLayerButton.SetInteractivitySettings(settings);
                }
            });

            LayerButton.SetExpanded(true);
            foreach (Transform transform in LayerButton.SubContainer)
            {
                transform.gameObject.SetActive(true);
            }

            // The plain labels are hidden because the buttons now show the same data source and
            // layer.
            _importModalContent.DataSourceLabel.transform.parent.gameObject.SetActive(false);
            _importModalContent.SubLayerLabel.transform.parent.gameObject.SetActive(false);


            editableDataSource.SubLayers.ForEach(sublayer =>
            {
                if (sublayer.Name == _importModalContent.SubLayerLabel.text)
                {
                    if (sublayer.State.Value == LoadingState.Loaded)
                    {
                        RefreshMapObjectAction(sublayer);
                    }

                    // The handler added by an earlier call for this sublayer is removed first, so
                    // repeated uploads do not stack handlers.
                    if (_sublayerStateHandlers.TryGetValue(sublayer, out var onStateChanged))
                        sublayer.State.OnValueChanged -= onStateChanged;
                    _sublayerStateHandlers[sublayer] = () => RefreshMapObjectAction(sublayer);
                    sublayer.State.OnValueChanged += _sublayerStateHandlers[sublayer];
                }
            });

            // Shows the action bar for the selected asset's map object once the sublayer is loaded
            // and hides it while the sublayer is not loaded. Without an asset, or when no map
            // object is found, it leaves the bar as it is.
            void RefreshMapObjectAction(IEditableSublayer sublayer)
            {
                if (AssetSelected == null)
                {
                    return;
                }

                if (sublayer.State.Value != LoadingState.Loaded)
                {
                    _importModalContent.MapObjectActionLayout.gameObject.SetActive(false);
                    return;
                }

                var mapObject = Singleton<ContentManager>.Instance.FindMapObject(AssetSelected
                    .ReferenceContentId);

                if (mapObject != null)
                {
                    _importModalContent.MapObjectActionLayout.gameObject.SetActive(true);
                    _importModalContent.MapObjectActionLayout.InitBase();
                    _importModalContent.MapObjectActionLayout.InitMapObject(mapObject);
                    _importModalContent.MapObjectActionLayout.SetTheme(ApplicationSettings.Theme.UiStyle);
                    _importModalContent.MapObjectActionLayout.SetVisible(true);
                }
            }
        }

        /// <summary>
        /// Copies the asset's name, data source, sublayer and icons into the summary. The source
        /// fields change only when the asset has a data source name, so an asset without one keeps
        /// the previous labels.
        /// </summary>
        protected void UpdateAssetSummaryUi(CosmosItem item)
        {
            _importModalContent.AssetLabel.text = item.Name ?? "";
            if (item.DataSourceName != null)
            {
                _importModalContent.DataSourceLabel.text = item.DataSourceName;
                _importModalContent.DataSourceIcon.sprite = item.DataSourceIcon;
                _importModalContent.SubLayerIcon.sprite = item.DataSourceIcon;
                _importModalContent.SubLayerLabel.text = item.SublayerName;
                _importModalContent.SelectedAssetIcon.sprite = item.DataSourceIcon;
            }
        }
        
        /// <summary>
        /// Hides the data type count and shows either the sublayer border, when no asset is chosen,
        /// or the asset, source, layer and profile labels, when one is.
        /// </summary>
        protected void EnableAssetSummaryUi(bool enable)
        {
            _importModalContent.DataTypeCounter.transform.parent.gameObject.SetActive(false);
            _importModalContent.DataTypeCounterIcon
                .gameObject.SetActive(false);
            _importModalContent.SubLayerBorder.gameObject.SetActive(AssetSelected == null);
            _importModalContent.DataSourceLabel.transform.parent.gameObject.SetActive(AssetSelected != null);
            _importModalContent.SubLayerLabel.transform.parent.gameObject.SetActive(AssetSelected != null);
            _importModalContent.AssetLabel.transform.parent.gameObject.SetActive(AssetSelected != null);

            _importModalContent.ProfileInfoHeader.gameObject.SetActive(AssetSelected != null);
        }

        /// <summary>
        /// Clears the search box and results and drops the asset choice.
        /// </summary>
        protected void ClearSearchForAsset()
        {
            _importModalContent.ItemInputFieldSearch.text = "";
            LatestSearch = "";

            _importModalContent.SearchText.gameObject.SetActive(false);
            _importModalContent.ClearSearchButton.gameObject.SetActive(false);

            RefreshMapObjectList();
            AssetSelectedChanged(null);
        }

        /// <summary>
        /// Always shows the clear button, but searches only for texts longer than 2 characters that
        /// differ from the last search. For example, "ab" is ignored, "abc" searches, and "abc"
        /// again does nothing.
        /// </summary>
        protected void SearchForAsset(string text, bool showLoadingBar = true,
            Func<CosmosItem, bool> filter = null)
        {
            _importModalContent.ClearSearchButton.gameObject.SetActive(true);
            if (text.Length > 2 && text != LatestSearch)
            {
                LatestSearch = text;
                _importModalContent.SearchText.gameObject.SetActive(false);
                _importModalContent.AssetLoadingBar.gameObject.SetActive(showLoadingBar);
                // The earlier asset choice is dropped before the new results arrive.
                AssetSelectedChanged(null);
                SearchCosmosItemsByName(text, filter);
            }
        }

        /// <summary>
        /// Clears the list, gives the request a new id and sends the name search. Only the response
        /// carrying the newest id fills the list.
        /// </summary>
        protected virtual void SearchCosmosItemsByName(string name, Func<CosmosItem, bool> filter = null)
        {
            RefreshMapObjectList();

            LatestSearchRequestId = Guid.NewGuid();
            SessionManager.Instance.WebClient.GetCosmosItemsFromName(name, LatestSearchRequestId,
                (req, res, responseId) =>
                {
                    if (responseId.Equals(LatestSearchRequestId))
                        GenerateListFromCosmosItems(name, req, res, filter);
                });
        }

        /// <summary>
        /// Parses a search response, applies the optional filter, tags each item with the data
        /// source and sublayer whose content holds it, and shows the results. An empty result shows
        /// a no-results message; a failed request is only logged, and the loading bar stays on.
        /// </summary>
        protected virtual void GenerateListFromCosmosItems(string searchText, BestHTTP.HTTPRequest req,
            BestHTTP.HTTPResponse res, Func<CosmosItem, bool> filter = null)
        {
            if (res.IsSuccess)
            {
                // The response is read in two steps: first the outer model, then its result field
                // turned into a string and parsed as the item list.
                var itemsStringModel = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                var itemsJson =
                    JsonConvert.DeserializeObject<List<CosmosItem>>(itemsStringModel.result.ToString());
                if (filter != null)
                    itemsJson = itemsJson.Where(filter).ToList();
                if (itemsJson != null && itemsJson.Any())
                {
                    foreach (CosmosItem item in itemsJson)
                    {
                        foreach (var dataSource in Singleton<DataManager>.Instance.DataSources)
                        {
                            foreach (var subLayer in dataSource.SubLayers)
                            {
                                // Every source and sublayer is checked; when several hold the
                                // item, the last match sets its info.
                                if (subLayer.LayerContent.Contains(item.ContentId))
                                {
                                    item.SetSublayerInfo(subLayer.Parent.Name, subLayer.Name, subLayer.Parent.Icon);
                                }
                            }
                        }
                    }

                    // The list is replaced in one step before the redraw.
                    _cosmosItemWatchableList.ReplaceAllWith(itemsJson, false);

                    _importModalContent.MapObjectList.TryRefresh();
                    _importModalContent.AssetLoadingBar.gameObject.SetActive(false);
                }
                else
                {
                    _importModalContent.SearchText.text = "No results found for " + searchText;
                    _importModalContent.SearchText.gameObject.SetActive(true);
                    _importModalContent.AssetLoadingBar.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.LogError(res.FormatMessage());
            }
        }

        /// <summary>
        /// Appends the message to the error text instead of replacing it, so several errors add up
        /// until ClearUi empties the text. A null or empty message uses a default text.
        /// </summary>
        protected void ShowErrorMessage(string errorMessage)
        {
            _importModalContent.ErrorTextTmp.gameObject.SetActive(true);
            _importModalContent.ErrorTextTmp.text += string.IsNullOrEmpty(errorMessage)
                ? "Something went wrong processing this file"
                : errorMessage;
            _importModalContent.ErrorTextTmp.color = Color.yellow;
            _importModalContent.LoadingBar.gameObject.SetActive(false);
        }

        /// <summary>
        /// Create is visible only on the tab just before the last one and only in LayerValid, and
        /// it can be clicked only when the model has at least one included entry.
        /// </summary>
        protected virtual void RefreshCreateButtonEnabled()
        {
            _importModalContent.CreateButton.gameObject.SetActive(_activeTabIndex == TabButtons.Length - 2 &&
                                                                  ImportState.Value == State.LayerValid);
            _importModalContent.CreateButton.interactable = _importModel != null && _importModel.IncludedEntryCount > 0;
        }

        #endregion

        #endregion
    }
}
