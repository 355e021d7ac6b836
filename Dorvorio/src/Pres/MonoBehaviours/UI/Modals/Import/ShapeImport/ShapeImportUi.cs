/*
 * Drives a tabbed shape import modal that takes features from a shapefile or JSON file, or from a
 * given feature collection, and turns them into a FeatureCollectionImportModel. Init wires the
 * controls, and an OpenAndInit method then sets _importType and _importSource. InitImportObject
 * builds _importModel from that source and draws the preview. DrawAttributeMap fills the attribute
 * tab with pooled AttributeMapItem rows, and each row's callback writes its mapping into the model
 * and marks it dirty until ApplyAttributesMapping runs. Reset replays the open path for the
 * current source's import type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Import;
using Dorvorio.Core.Util;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.utils;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport
{
    /// <summary>
    /// Tab indices 0 to 3 are the file, attributes, layer and upload tabs; -1 marks the profile and
    /// assign asset tabs, which this import does not use.
    /// </summary>
    public class ShapeImportUi : BaseImportUi
    {
        /// <summary>
        /// Built lazily by AttributePool, so code should go through that property rather than this
        /// field.
        /// </summary>
        private Pool<AttributeMapItem> _attributePool;
        /// <summary>
        /// Rows currently handed out by the pool, kept in step by the pool's get and return
        /// callbacks; read for theming and to collect every chosen target key.
        /// </summary>
        private readonly List<AttributeMapItem> _activeAttributeMapItem = new List<AttributeMapItem>();

        private bool _mapApplied;
        private BrowserBridge _bridge;

        /// <summary>
        /// Preview height for the Editable state; GetSize picks between this and the base's small
        /// and full sizes.
        /// </summary>
        protected override float _featurePreviewEditableSize => 200;
        protected override int FileTabIndex => 0;
        protected override int AttributesTabIndex => 1;
        protected override int ProfileTabIndex => -1;
        protected override int AssignAssetTabIndex => -1;
        protected override int LayerTabIndex => 2;
        protected override int UploadTabIndex => 3;
        public override string DocumentationUrl =>
            "https://docs.example/wiki/spaces/ESD/pages/6062114/How+to+Import+Prospect+and+Lead+Shapefiles";

        /// <summary>
        /// A new dictionary is built on every access, pairing each tab button with its content
        /// panel in tab index order.
        /// </summary>
        protected override Dictionary<Button, RectTransform> Tabs => new Dictionary<Button, RectTransform>
        {
            { _importModalContent.ImportTabButton, _importModalContent.ImportContent },
            { _importModalContent.AttributeMapTabButton, _importModalContent.AttributeMapContent },
            { _importModalContent.LayerTabButton, _importModalContent.LayerContent },
            { _importModalContent.SummaryTabButton, _importModalContent.SummaryContent },
        };

        /// <summary>
        /// New rows are instantiated from the prefab under the map container. The get callback
        /// registers and shows a row, and the return callback clears, unregisters and hides it, so
        /// _activeAttributeMapItem always matches the visible rows.
        /// </summary>
        private Pool<AttributeMapItem> AttributePool => _attributePool ??=
            new Pool<AttributeMapItem>(() => Instantiate(_importModalContent.AttributeMapItemPrefab, _importModalContent.MapContainer),
                i =>
                {
                    _activeAttributeMapItem.Add(i);
                    i.gameObject.SetActive(true);
                },
                i =>
                {
                    i.Clear();
                    _activeAttributeMapItem.Remove(i);
                    i.gameObject.SetActive(false);
                });

        /// <summary>
        /// Returns a fresh list on each call, or null while no import model exists.
        /// </summary>
        public List<FeatureImportModel> RemappedFeatures => _importModel?.RemappedFeatures.ToList();

        private bool AttributesTabAvailable => FileImportValid;
        private bool ImportUploadReady => LayerValid;
        private bool ImportAndUploadSuccessful => ImportState.Value == State.UploadSuccessful;
        /// <summary>
        /// Also feeds the data type dropdown in Init, where these names follow a placeholder entry.
        /// </summary>
        public override DataType[] AvailableDataTypes => new[] { DataType.Prospect, DataType.ApplicationArea };

        /// <summary>
        /// Adds every listener with AddListener or +=, so each call adds another handler. It ends
        /// with ClearAndReset, which means it must run before any OpenAndInit call.
        /// </summary>
        public void Init()
        {
            _bridge = FindObjectOfType<global::Dorvorio.Pres.Utils.BrowserBridge>();
            // A hidden alpha of 0.5 leaves the faded UTM inputs half visible rather than gone.
            _importModalContent.UtmInputFader.HiddenAlpha = 0.5f;
            BaseInit();
            _importModalContent.ApplyUtmInputToggle.onValueChanged.AddListener(SetUtmCoordinatesApplied);
            _importModalContent.MapFader.HiddenAlpha = 0.5f;

            // Index 0 is the placeholder, so data type names start at index 1; Union also drops
            // duplicate names.
            _importModalContent.ImportDataType.DropdownTmp.SetOptions(new[] { "-- data type --" }
                .Union(AvailableDataTypes.Select(d => d.Name())));

            _importModalContent.ImportDataType.DropdownTmp.onValueChanged.AddListener(_ => OnInputDataTypeChanged());

            // The event argument is ignored, and the selected sub layer is read from the input
            // instead.
            _importModalContent.LayerInput.OnSelectionChanged += l =>
                LayerSelectedChanged(_importModalContent.LayerInput.SelectedSubLayer);

            // SyncState runs on every ImportState change.
            ImportState.OnValueChanged += SyncState;

            RefreshSidePanelSize();

            _importModalContent.ImportFileButton.onClick.AddListener(ImportFile);

            _importModalContent.AttributesHint.RaycastSettings = FadeableElement.RaycastSetting.AlwaysOn;
            // Hovering the hint button shows the attributes hint, and leaving it hides the hint.
            _importModalContent.AttributesHintButton.GetComponent<EventTrigger>().SetHoverEvents(
                _importModalContent.AttributesHint.SetVisible);
            _importModalContent.CreateButton.onClick.AddListener(SaveAndDrawContent);
            // Dropdown indices line up with SupportedDatum, which ValidateUtmInput relies on when
            // it indexes that list.
            _importModalContent.DatumInput.Dropdown.SetOptions(
                DotSpatialGeographicConversions.SupportedDatum);

            _importModalContent.UtmZoneInput.InputField.onValueChanged.AddListener(_ => ValidateUtmInput());
            _importModalContent.DatumInput.Dropdown.onValueChanged.AddListener(_ => ValidateUtmInput());
            _importModalContent.HomeButton.onClick.AddListener(ImportModal.SetStartPage);
            // Static event, so include changes on any FeatureImportModel refresh this modal's
            // object counts.
            FeatureImportModel.OnAnyIncludeChanged += RefreshObjectCountVisuals;
            ClearAndReset();
        }

        protected override void ChangeTextImportFileButton()
        {
            _importModalContent.ImportFileButton.GetComponentInChildren<TMP_Text>().text =
                "Import file\n(.shp, .geojson, .json)";
        }

        public override void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);

            foreach (var item in _activeAttributeMapItem)
                item.SetTheme(style);
        }

        /// <summary>
        /// The parameter is ignored: the import type is forced to File and the base runs without a
        /// map object.
        /// </summary>
        public override void OpenAndInitFileImport(MapObject mapObject = null)
        {
            _importType = ImportType.File;
            base.OpenAndInitFileImport();
        }

        /// <summary>
        /// Wraps each map object's Feature into one collection and imports it as a generic feature
        /// import.
        /// </summary>
        public void OpenAndInitGeometryImport(IEnumerable<MapObject> mapObjects)
        {
            OpenAndInitGeometryImport(new FeatureCollection(mapObjects.Select(m => m.Feature).ToList()),
                ImportType.GenericFeature);
        }

        public void OpenAndInitGeometryImport(FeatureCollection data, ImportType importType)
        {
            _importType = importType;

            // Deep links only clear the UI; the other types also reset the import state.
            if (importType == ImportType.DeepLink)
            {
                ClearUi();
            }
            else
            {
                ClearAndReset();
            }

            _importSource = new FeatureSource(data);

            _importModalContent.ImportTabButton.gameObject.SetActive(false);
            // The data is already in hand, so the file step is skipped by jumping straight to
            // ImportDataValid and hiding the file tab.
            ImportState.Value = State.ImportDataValid;
            InitImportObject();
            // Tab 1 is the attributes tab, opened here because there is no file step to unlock it.
            SetTabInteractive(1, true);

            ModalBase.MainCanvas.ModalsContainer.Open<ImportModal>().SetImport(ImportModal.ImportType.Shape);
        }

        /// <summary>
        /// The shapefile import runs only when the base step leaves an ImportFileSource in
        /// _importSource.
        /// </summary>
        protected override void ImportFile()
        {
            base.ImportFile();
            if (_importSource is not ImportFileSource fileSource) return;

            fileSource.Import(ImportFileType.ShapeFile);
        }

        /// <summary>
        /// File sources are first parsed with the current UTM datum and zone. They then share the
        /// path of the other types, which wraps the source's Data in a new model and redraws the
        /// preview.
        /// </summary>
        protected override void InitImportObject()
        {
            switch (_importType)
            {
                case ImportType.File:
                    ((ImportFileSource)_importSource).ParseData(UtmZoneData.Datum, UtmZoneData.Zone);
                    // goto case gives the fall-through that C# switch otherwise forbids.
                    goto case ImportType.GenericFeature;
                case ImportType.GenericFeature:
                case ImportType.DeepLink:
                    _importModel = new FeatureCollectionImportModel(_importSource.Data);
                    DrawObjectPreview(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Turning UTM coordinates on or off can change which tabs are valid, so tabs are checked
        /// again.
        /// </summary>
        protected override void SetUtmCoordinatesApplied(bool applied)
        {
            base.SetUtmCoordinatesApplied(applied);
            ValidateTabs();
        }

        protected override void ClearAttributeMap()
        {
            // ToArray copies the rows first, because Return removes each row from
            // _activeAttributeMapItem through the pool callback, and changing the live list during
            // iteration would throw.
            foreach (var item in _activeAttributeMapItem.ToArray())
                AttributePool.Return(item);
        }

        /// <summary>
        /// Relies on State enum order: every state from Uploading onward reports Uploading.
        /// Otherwise the preview is Editable once the data type is valid, Small when only the file
        /// is valid, and None before that.
        /// </summary>
        public override PreviewState GetState()
        {
            if ((int)ImportState.Value >= (int)State.Uploading) return PreviewState.Uploading;

            if (DataTypeValid) return PreviewState.Editable;

            return FileImportValid ? PreviewState.Small : PreviewState.None;
        }

        public override float GetSize(PreviewState state)
        {
            // Tab 3 is the upload tab and always gets the full size; for example, a Small state on
            // tab 3 still yields _featurePreviewFullSize.
            if (_activeTabIndex == 3) return _featurePreviewFullSize;
            
            return state switch
            {
                PreviewState.None => 0,
                PreviewState.Small => _featurePreviewSmallSize,
                PreviewState.Editable => _featurePreviewEditableSize,
                PreviewState.Uploading => _featurePreviewFullSize,
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };
        }

        /// <summary>
        /// Shapefile, JSON and deep link imports get one row per shown imported key. GeoJSON first
        /// auto-maps keys found in availableKeys and adds rows only for the rest. Generic feature
        /// imports get no rows. The error text shows only if a note or failure set hasError.
        /// </summary>
        protected override void DrawAttributeMap(FeatureCollectionImportModel importObject,
            List<Feature> features, string[] importedKeys, string[] availableKeys)
        {
            var hasError = false;
            // The skipped keys note counts as an error only so that the error text becomes
            // visible.
            if (importObject.SkippedKeys)
            {
                hasError = true;
                _importModalContent.MappingErrorText.text =
                    "Note: skipped some non-shared attributes.\nNot all attributes are available for every shape in the collection, these will not be mapped in the current version of Dorvorio.";
            }

            switch (_importType)
            {
                case ImportType.File:
                    var fileType = ((ImportFileSource)_importSource).FileType;
                    switch (fileType)
                    {
                        case ImportFileType.ShapeFile:
                        case ImportFileType.Json:
                            for (var i = 0; i < importedKeys.Length; i++)
                            {
                                var key = importedKeys[i];
                                switch (key)
                                {
                                    // ContentType never gets a row, and ContentId is mapped to a
                                    // new GUID instead of a user choice.
                                    case "ContentType":
                                        continue;
                                    case "ContentId":
                                    {
                                        var guid = Guid.NewGuid();
                                        importObject.MapAttributes(key, guid.ToString());
                                        continue;
                                    }
                                }

                                if (string.IsNullOrEmpty(key)) continue;

                                // Distinct values are joined for display; for example, values "A",
                                // "B" and "A" across three features show as "A, B", and a single
                                // distinct value shows on its own.
                                var distinctFeatureProperties = features
                                    .Select(f => f.Properties[key].ToString())
                                    .Distinct().ToArray();

                                var propertyValue = string.Empty;
                                propertyValue = distinctFeatureProperties.Length > 1
                                    ? string.Join(", ", distinctFeatureProperties)
                                    : distinctFeatureProperties.GetFirst();

                                // Keys whose shown value is empty get no row.
                                if (propertyValue == string.Empty) continue;

                                var newItem = AttributePool.Get().Init(key, propertyValue, availableKeys);
                                // On each mapping the import is marked dirty, the pair is
                                // recorded, and the model's used target keys are rebuilt from
                                // every active row.
                                newItem.OnValueMapped += map =>
                                {
                                    MapAttributesDirty = true;
                                    importObject.MapAttributes(map.Key, map.Value);
                                    importObject.SetUsedMepToKeys(
                                        _activeAttributeMapItem.Select(m => m.ToKey).ToArray());
                                };

                                // Moving each new row to the end keeps the rows in imported key
                                // order.
                                newItem.transform.SetAsLastSibling();
                            }

                            break;

                        case ImportFileType.GeoJson:

                            // For example, imported keys Name and Depth with available key Name
                            // give Name as an auto-mapped key and a row for Depth.
                            var matchedKeys = importedKeys.Where(x => KeyExists(x, availableKeys)).ToList();
                            var unmatchedKeys = importedKeys.Where(x => !KeyExists(x, availableKeys)).ToList();

                            var remainingAvailableKeys = availableKeys.ToList();

                            foreach (var key in matchedKeys)
                            {
                                // An auto-matched ContentId still gets a new GUID rather than its
                                // imported value.
                                if (key.Equals("ContentId"))
                                {
                                    var guid = Guid.NewGuid();
                                    importObject.MapAttributes(key, guid.ToString());
                                }
                                else
                                {
                                    importObject.MapAttributes(key, key);
                                }

                                // Auto-matched targets are removed so the rows below are not
                                // offered a key that is already taken.
                                if (remainingAvailableKeys.Contains(key)) remainingAvailableKeys.Remove(key);
                            }

                            SetMappingStatusText(matchedKeys);
                            // The rows built below only see the remaining target keys.
                            availableKeys = remainingAvailableKeys.ToArray();

                            try
                            {
                                if (unmatchedKeys.Count > 0)
                                {
                                    foreach (var unmatchedKey in unmatchedKeys)
                                    {
                                        if (string.IsNullOrEmpty(unmatchedKey)) continue;

                                        // Uses TryGetPropertyWithName here, unlike the Properties
                                        // indexer in the other branches.
                                        var distinctFeatureProperties = features
                                            .Select(f => f.TryGetPropertyWithName(unmatchedKey))
                                            .Distinct()
                                            .ToList();

                                        var propertyValue = string.Empty;
                                        propertyValue = distinctFeatureProperties.Count > 1
                                            ? string.Join(", ", distinctFeatureProperties.ToArray())
                                            : distinctFeatureProperties.First();

                                        if (propertyValue == string.Empty) continue;

                                        var newItem = AttributePool.Get()
                                            .Init(unmatchedKey, propertyValue, availableKeys);
                                        newItem.OnValueMapped += map =>
                                        {
                                            MapAttributesDirty = true;
                                            importObject.MapAttributes(map.Key, map.Value);
                                            importObject.SetUsedMepToKeys(
                                                _activeAttributeMapItem.Select(m => m.ToKey).ToArray());
                                        };

                                        newItem.transform.SetAsLastSibling();
                                    }
                                }
                                else
                                {
                                    // With every key auto-mapped no row callback will fire, so the
                                    // mapping is flagged dirty at once.
                                    MapAttributesDirty = true;
                                }
                            }
                            catch (Exception e)
                            {
                                // Rows created before the exception stay in place; the user sees a
                                // generic message, and the details go to the log.
                                hasError = true;
                                _importModalContent.MappingErrorText.text =
                                    "Failed setting up mapping, an unknown error occured. Please contact support";
                                Debug.LogError($"Failed validating attributes. {e}");
                            }

                            break;

                        // Point cloud files have no attribute mapping here and throw.
                        case ImportFileType.Las:
                            throw new NotSupportedException();
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case ImportType.DeepLink:
                    // Follows the same row logic as the shapefile and JSON branch, reading values
                    // through the Properties indexer.
                    for (var i = 0; i < importedKeys.Length; i++)
                    {
                        var key = importedKeys[i];
                        switch (key)
                        {
                            case "ContentType":
                                continue;
                            case "ContentId":
                            {
                                var guid = Guid.NewGuid();
                                importObject.MapAttributes(key, guid.ToString());
                                continue;
                            }
                        }

                        if (string.IsNullOrEmpty(key)) continue;

                        var distinctFeatureProperties = features
                            .Select(f => f.Properties[key].ToString())
                            .Distinct().ToArray();

                        var propertyValue = string.Empty;
                        propertyValue = distinctFeatureProperties.Length > 1
                            ? string.Join(", ", distinctFeatureProperties)
                            : distinctFeatureProperties.GetFirst();

                        if (propertyValue == string.Empty) continue;

                        var newItem = AttributePool.Get().Init(key, propertyValue, availableKeys);
                        newItem.OnValueMapped += map =>
                        {
                            MapAttributesDirty = true;
                            importObject.MapAttributes(map.Key, map.Value);
                            importObject.SetUsedMepToKeys(
                                _activeAttributeMapItem.Select(m => m.ToKey).ToArray());
                        };

                        newItem.transform.SetAsLastSibling();
                    }

                    break;
                case ImportType.GenericFeature:
                    // Generic feature imports keep their attributes, so any old rows are returned
                    // to the pool.
                    ClearAttributeMap();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _importModalContent.MappingErrorText.gameObject.SetActive(hasError);
        }

        /// <summary>
        /// For example, matches Name and Depth give "Auto-mapped 2 properties: \nName, Depth".
        /// Remove trims the trailing ", " left by the loop. With no matches the text is hidden and
        /// left unchanged.
        /// </summary>
        private void SetMappingStatusText(List<string> matchedKeys)
        {
            var hasmatches = matchedKeys.HasContent();

            _importModalContent.MappingStatusText.gameObject.SetActive(hasmatches);

            if (!hasmatches) return;

            var infoText = $"Auto-mapped {matchedKeys.Count} properties: \n";

            foreach (var key in matchedKeys)
            {
                infoText += key + ", ";
            }

            infoText = infoText.Remove(infoText.Length - 2);
            _importModalContent.MappingStatusText.text = infoText;
        }

        private void ValidateUtmInput()
        {
            // A failed parse leaves zone at 0. Because a leading sign is allowed, "-3" parses to
            // -3, and only a positive zone enables the apply toggle.
            _ = int.TryParse(_importModalContent.UtmZoneInput.InputField.text,
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign,
                CultureInfo.CurrentCulture, out var zone);
            var datum = DotSpatialGeographicConversions.SupportedDatum[
                _importModalContent.DatumInput.Dropdown.value];
            _importModalContent.ApplyUtmInputToggle.interactable = zone > 0;
        }

        protected override void ApplyAttributesMapping()
        {
            // Pushes the recorded mappings into the model and clears the dirty flag set by the row
            // callbacks and by auto-mapping.
            _importModel.ApplyMapping();
            MapAttributesDirty = false;
        }

        public override void Reset()
        {
            // Only a FeatureSource yields data here; a file import is reopened without it.
            var type = _importSource?.ImportType;
            var data = (_importSource as FeatureSource)?.Data;
            if (type != null)
            {
                switch (type)
                {
                    case ImportType.File:
                        OpenAndInitFileImport(null);
                        break;
                    case ImportType.GenericFeature:
                        OpenAndInitGeometryImport(data, ImportType.GenericFeature);
                        break;
                    case ImportType.DeepLink:
                        OpenAndInitGeometryImport(data, ImportType.DeepLink);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // With no source yet there is nothing to replay, so the modal goes back to its
                // empty state.
                ClearAndReset();
            }
        }
    }
}
