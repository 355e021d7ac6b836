/*
 * Runs a three-tab document import modal (file, assign-to-asset, summary/upload) on top of the
 * shared import base. Init wires buttons, search and state listeners, then clears the modal.
 * Importing a file builds a feature collection model from the file source's data and draws a
 * preview. The Create button uploads each included feature's file, one at a time, to the selected
 * asset through the content manager. The import state value decides which tabs are interactive,
 * whether the side panel and Create button show, and how large the preview is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Import;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport
{
    public class DocumentImportUi : BaseImportUi
    {
        /// <summary>
        /// Both preview sizes are 200, so the small and editable previews come out the same size.
        /// </summary>
        protected override float _featurePreviewSmallSize { get; } = 200f;
        protected override float _featurePreviewEditableSize { get; } = 200f;
        /// <summary>
        /// Only documents can be imported here, so the Documents check in GetSize always passes.
        /// </summary>
        public override DataType[] AvailableDataTypes { get; } = new[] { DataType.Documents };
        /// <summary>
        /// A value of -1 marks a tab this modal lacks; ValidateTabs skips those. The three used
        /// indexes 0, 1 and 2 follow the order of the entries in Tabs.
        /// </summary>
        protected override int FileTabIndex => 0;
        protected override int AttributesTabIndex => -1;
        protected override int ProfileTabIndex => -1;
        protected override int AssignAssetTabIndex => 1;
        protected override int LayerTabIndex => -1;
        protected override int UploadTabIndex => 2;
        public override string DocumentationUrl => "https://docs.example/wiki/spaces/ESD/pages/183336963/How+to+import+documents";

        /// <summary>
        /// A new dictionary is built on every read, so each access of Tabs yields a fresh instance.
        /// </summary>
        protected override Dictionary<Button, RectTransform> Tabs =>
            new Dictionary<Button, RectTransform>()
            {
                { _importModalContent.ImportTabButton, _importModalContent.ImportContent },
                { _importModalContent.AssignToAssetTabButton, _importModalContent.AssignAssetContent },
                { _importModalContent.SummaryTabButton, _importModalContent.SummaryContent },
            };

        public void Init()
        {
            _importModalContent.ImportFileButton.interactable = true;
            _importModalContent.UtmInputFader.HiddenAlpha = .5f;
            BaseInit();
            InitializeMapObjectList();
            // Each call to Init adds these handlers again, so a second call would run every
            // handler twice per event.
            _importModalContent.MapObjectList.OnSelectionChanged += MapObjectListAssetSelected;
            _importModalContent.ApplyUtmInputToggle.onValueChanged.AddListener(SetUtmCoordinatesApplied);
            _importModalContent.ClearSearchButton.onClick.AddListener(ClearSearchForAsset);
            ImportState.OnValueChanged += SyncState;
            _importModalContent.ImportFileButton.onClick.AddListener(ImportFile);
            _importModalContent.CreateButton.onClick.AddListener(SaveAndDrawContent);
            _importModalContent.ItemInputFieldSearch.onEndEdit
                .AddListener((string text) => { SearchForAsset(text); });

            _importModalContent.HomeButton.onClick.AddListener(ImportModal.SetStartPage);

            FeatureImportModel.OnAnyIncludeChanged += RefreshObjectCountVisuals;

            // Clearing comes last, after every listener is attached.
            ClearAndReset();
        }

        protected override void ImportFile()
        {
            // The base step runs first. The null-conditional skips the attachment import when the
            // source is not a file source.
            base.ImportFile();
            (_importSource as ImportFileSource)?.Import(ImportFileType.Attachment);
        }

        protected override void ChangeTextImportFileButton()
        {
            // The label lists the accepted extensions on a second line.
            _importModalContent.ImportFileButton.GetComponentInChildren<TMP_Text>().text =
                "Import file(s)\n(.xlsx, .doc, .ppt, .pdf, .ppr, .html)";
        }

        protected override void InitImportObject()
        {
            if (_importSource is ImportFileSource fileSource)
            {
                fileSource.InitializeDefaultData();
                // On an unreadable file the method returns before a model is built, so no preview
                // is drawn and the previous model stays in place.
                if (!fileSource.FileValidity.IsValid)
                {
                    ShowErrorMessage(
                        "Failed to open the file. Please make sure the file contains data and is not open in another program.");
                    fileSource.FileValidity.IsValid = false;
                    return;
                }
            }

            // Sources that are not file sources reach this point without the validity check.
            _importModel = new FeatureCollectionImportModel(_importSource.Data);
            DrawObjectPreview();
        }

        public override void OpenAndInitFileImport(MapObject mapObject = null)
        {
            _importType = ImportType.File;
            base.OpenAndInitFileImport();
            // After the base setup, the import button is re-enabled and the loading bar and error
            // text are hidden.
            _importModalContent.ImportFileButton.interactable = true;
            _importModalContent.LoadingBar.gameObject.SetActive(false);
            _importModalContent.ErrorTextTmp.gameObject.SetActive(false);
        }

        public override void Reset() => ClearAndReset();

        protected override void ValidateTabs()
        {
            // The file tab is always usable. The upload tab unlocks only once the state reaches
            // Uploading or any later state.
            bool isValidAssignAssetTab = ValidateFileImport();
            bool isValidUploadTab = ImportState.Value >= State.Uploading;
            _tabIndexValidationPairs = new List<(int index, bool isValid)>()
            {
                (FileTabIndex, true), (AssignAssetTabIndex, isValidAssignAssetTab), (UploadTabIndex, isValidUploadTab)
            };
            foreach ((int tabIndex, bool isValid) in _tabIndexValidationPairs)
            {
                if (tabIndex != -1)
                {
                    SetTabInteractive(tabIndex, isValid);
                }
            }

            // Reapplying the current tab refreshes the view after its interactivity may have
            // changed.
            SetTab(_activeTabIndex);
        }

        protected override void RefreshCreateButtonEnabled()
        {
            _importModalContent.SidePanel.gameObject.SetActive(ImportState.Value >= State.PreviewAvailable);
            // The Create button shows only on the second-to-last tab, and only when the state is
            // exactly AssetValid. With three tab buttons, Length - 2 is 1, the assign-asset tab.
            _importModalContent.CreateButton.gameObject.SetActive(_activeTabIndex == TabButtons.Length - 2 &&
                                                                  ImportState.Value == State.AssetValid);
        }

        public override void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);
            _importModalContent.ListBackground.color = style.UiLight;
            _importModalContent.ItemInputFieldSearch.StyleInputField(style);
        }

        /// <summary>
        /// Left empty, so document imports do no attribute mapping here.
        /// </summary>
        protected override void ApplyAttributesMapping()
        {
        }

        protected override void DrawAttributeMap(FeatureCollectionImportModel importObject, List<GeoJSON.Net.Feature.Feature> features,
            string[] importedKeys, string[] availableKeys)
        {
            // Each imported key accepted by KeyExists is mapped to itself. For example, with
            // imported keys Name and Path where only Path is accepted, only Path is mapped to
            // Path.
            List<string> toKeep = importedKeys.Where(x => KeyExists(x, availableKeys)).ToList();
            List<string> toRemove = availableKeys.ToList();
            foreach (string item in toKeep)
            {
                importObject.MapAttributes(item, item);
                if (toRemove.Contains(item))
                    toRemove.Remove(item);
            }
        }

        protected override void SaveAndDrawContent()
        {
            // The order matters: the modal switches to the upload tab and enters Uploading before
            // the preview is redrawn in its upload form and the queue starts.
            InitializeLayerInputButton();
            SetTab(UploadTabIndex);
            ImportState.Value = State.Uploading;
            DrawObjectPreview(true);
            // Only features still marked Include are uploaded. For example, three included
            // features give "Uploading 3 documents".
            var featuresToUpload = _importModalContent.FeaturePreviewLayout.GetFeatureImportModels()
                .Where(x => x.Include)
                .ToList();
            _importModalContent.SuccessCountText.transform.parent.gameObject.SetActive(true);
            _importModalContent.DataSourceIcon.gameObject.SetActive(false);
            _importModalContent.SuccessCountText.text = $"Uploading {featuresToUpload.Count} documents";
            _importModalContent.ProfileInfoHeader.gameObject.SetActive(false);
            Queue<FeatureImportModel> queue = new Queue<FeatureImportModel>(featuresToUpload);
            ProcessQueue(queue);
        }

        /// <summary>
        /// Uploads run one after another: each response callback calls this method again, so only
        /// one request is in flight at a time. An empty queue, including one that was empty from
        /// the start, goes straight to the success branch.
        /// </summary>
        private void ProcessQueue(Queue<FeatureImportModel> queue)
        {
            if (queue.Count > 0)
            {
                var _documentFeature = queue.Dequeue();
                // A feature without a Path property passes an empty string as the file path.
                var _filePath = _documentFeature.Feature.Properties.TryGetValue("Path", out var path)
                    ? path.ToString()
                    : string.Empty;
                // Every file is uploaded against the asset chosen in the assign-asset tab.
                AppManagers.Singleton<ContentManager>.Instance.UploadFileViaImportModal(_filePath,
                    AssetSelected,
                    (HTTPRequest _, HTTPResponse res) =>
                    {
                        if (res.IsSuccess)
                        {
                            Debug.Log("Successfully uploaded the file " + Path.GetFileName(_filePath));
                            _documentFeature.FeatureLoaded.Set(true);
                        }
                        else
                        {
                            // A failed upload is logged but still marks the feature as loaded, and
                            // the queue moves on to the next file.
                            _documentFeature.FeatureLoaded.Set(true);
                            Debug.LogError("Failed to upload the file " + Path.GetFileName(_filePath) + " " + res.FormatMessage());
                        }

                        ProcessQueue(queue);
                    });
            }
            else
            {
                // Setting UploadSuccessful before ValidateTabs keeps the upload tab interactive
                // when the summary is shown.
                ImportState.Value = State.UploadSuccessful;
                ValidateTabs();
                _importModalContent.SuccessCountText.text = "Successfully uploaded all the documents.";

                UpdateAssetSummaryUi(AssetSelected);
                // With the three entries in Tabs, the last key's index is 2, the same as
                // UploadTabIndex.
                int lastIndex = Tabs.Keys.ToList().IndexOf(Tabs.Keys.Last());
                SetTab(lastIndex);
            }
        }

        protected override void ClearAttributeMap()
        {
        }

        /// <summary>
        /// Uploading or any later state maps to Uploading, exactly AssetValid maps to Editable, and
        /// everything else maps to None.
        /// </summary>
        public override PreviewState GetState() => ImportState.Value >= State.Uploading
            ? PreviewState.Uploading
            : ImportState.Value == State.AssetValid
                ? PreviewState.Editable
                : PreviewState.None;

        public override float GetSize(PreviewState state)
        {
            // Nothing is shown before a preview exists.
            if (ImportState.Value < State.PreviewAvailable)
                return 0;
            if (AvailableDataTypes.Contains(DataType.Documents))
            {
                var state1 = ImportState.Value;
                // From PreviewAvailable up to, but not including, Uploading, the editable size is
                // always returned, whatever state is passed in.
                if (state1 >= State.PreviewAvailable && state1 < State.Uploading)
                {
                    return _featurePreviewEditableSize;
                }
            }

            // From Uploading on, the upload tab always gets the full size. On other tabs, the
            // passed state decides; for example, Small returns 200.
            if (_activeTabIndex == UploadTabIndex)
                return _featurePreviewFullSize;
            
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
