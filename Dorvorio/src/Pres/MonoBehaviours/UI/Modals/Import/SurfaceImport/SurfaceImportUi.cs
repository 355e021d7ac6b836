/*
 * Import modal for surfaces only, built on BaseImportUi with three tabs: file, layer and summary.
 * Before a file can be parsed, the user picks a datum, a depth unit and, for datums other than
 * WGS84, a UTM zone. ValidateUtmInput enables the apply toggle only once these are complete. The
 * file is read through an ImportFileSource and parsed asynchronously with those settings. It is
 * rejected when the first feature's geometry is too complex, and previewed otherwise. GetState and
 * GetSize decide how tall the feature preview is for the current tab and import state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DotSpatial.Projections;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Import;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util.GeographicConversions;
using Dorvorio.IO.DataSources;
using Dorvorio.IO.NPD.Prospects;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Startup;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Mapbox.Utils;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.SurfaceImport
{
    public class SurfaceImportUi : BaseImportUi
    {
        /// <summary>
        /// Preview height that GetSize returns for the Editable state.
        /// </summary>
        protected override float _featurePreviewEditableSize => 200;
        private bool _mapApplied = false;

        /// <summary>
        /// The three non-negative indices follow the order of the entries in Tabs; the other
        /// indices are -1.
        /// </summary>
        protected override int FileTabIndex => 0;
        protected override int AttributesTabIndex => -1;
        protected override int ProfileTabIndex => -1;
        protected override int AssignAssetTabIndex => -1;
        protected override int LayerTabIndex => 1;
        protected override int UploadTabIndex => 2;

        public override string DocumentationUrl =>
            "https://wiki.example/spaces/ESD/pages/82116611/Surface+import+and+settings";

        /// <summary>
        /// A new dictionary is built on every read of this property.
        /// </summary>
        protected override Dictionary<Button, RectTransform> Tabs =>
            new Dictionary<Button, RectTransform>
            {
                { _importModalContent.ImportTabButton, _importModalContent.ImportContent },
                { _importModalContent.LayerTabButton, _importModalContent.LayerContent },
                { _importModalContent.SummaryTabButton, _importModalContent.SummaryContent },
            };
        
        
        public override DataType[] AvailableDataTypes => new[]
        {
            DataType.Surface
        };

        /// <summary>
        /// Depth unit passed to ParseDataAsync. ValidateUtmInput sets it from the dropdown text and
        /// leaves it unchanged while the placeholder is selected.
        /// </summary>
        private Domain _depthUnit;
        
        public void Init()
        {
            _importModalContent.ImportFileButton.interactable = true;
            _importModalContent.UtmInputFader.HiddenAlpha = 0.5f;

            BaseInit();

            _importModalContent.ApplyUtmInputToggle.onValueChanged.AddListener(SetUtmCoordinatesApplied);
            // The handler ignores the event argument and reads the selected sublayer from the
            // input itself.
            _importModalContent.LayerInput.OnSelectionChanged += l => LayerSelectedChanged(_importModalContent.LayerInput.SelectedSubLayer);

            ImportState.OnValueChanged += SyncState;

            RefreshSidePanelSize(false);

            _importModalContent.ImportFileButton.onClick.AddListener(ImportFile);
            _importModalContent.CreateButton.onClick.AddListener(SaveAndDrawContent);
            
            ComponentStyling.SetOptions(_importModalContent.DatumInput.Dropdown,
                DotSpatialGeographicConversions.SupportedDatum);

            // Index 0 is the placeholder and the enum names follow it. So dropdown value 0 means
            // no unit, and any other value's option text parses back into Domain in
            // ValidateUtmInput.
            var units = new List<string> { "--Units--" }.Union(Enum.GetNames(typeof(Domain)));
            ComponentStyling.SetOptions(_importModalContent.DepthUnitDropdown.Dropdown, units);

            // Changing the zone, datum or unit re-runs validation, which decides whether the apply
            // toggle can be used.
            _importModalContent.UtmZoneInput.InputField.onValueChanged.AddListener(_ => ValidateUtmInput());
            _importModalContent.DatumInput.Dropdown.onValueChanged.AddListener(_ => ValidateUtmInput());
            _importModalContent.DepthUnitDropdown.Dropdown.onValueChanged.AddListener(_ => ValidateUtmInput());

            _importModalContent.HomeButton.onClick.AddListener(ImportModal.SetStartPage);
            
            FeatureImportModel.OnAnyIncludeChanged += RefreshObjectCountVisuals;
            
            // Init ends with the same clear-and-reset step that Reset performs.
            ClearAndReset();
        }

        public override void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);
        }

        public override void OpenAndInitFileImport(MapObject mapObject = null)
        {
            // InitImportObject later checks this value to decide whether to parse.
            _importType = ImportType.File;

            base.OpenAndInitFileImport();

            _importModalContent.ImportFileButton.interactable = true;

            // A freshly opened file import starts with the loading bar and the error text hidden.
            _importModalContent.LoadingBar.gameObject.SetActive(false);
            _importModalContent.ErrorTextTmp.gameObject.SetActive(false);
        }

        protected override void ImportFile()
        {
            base.ImportFile();

            // The Surface file type is requested only when the source is an ImportFileSource;
            // other sources get just the base behaviour.
            if (_importSource is ImportFileSource shapeImport)
            {
                shapeImport.Import(ImportFileType.Surface);
            }
        }

        protected override void ApplyAttributesMapping()
        {
            // na
        }

        protected override void ChangeTextImportFileButton()
        {
            _importModalContent.ImportFileButton.GetComponentInChildren<TMP_Text>().text = "Import file\n(.xyz, .dat, .zmap, .tiff)";
        }

        /// <summary>
        /// Only a file import whose source is an ImportFileSource starts parsing. The datum, zone
        /// and depth unit chosen earlier go into the parse, and the callback shows either a preview
        /// or an error.
        /// </summary>
        [SuppressMessage("ReSharper", "PatternIsRedundant")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeEnumCasesNoDefault")]
        protected override void InitImportObject()
        {
            switch (_importType)
            {
                case ImportType.File when _importSource is ImportFileSource shapeImport:
                    shapeImport.ParseDataAsync(
                        UtmZoneData.Datum,
                        UtmZoneData.Zone,
                        _depthUnit,
                        (collection, errorMessage) =>
                        {
                            if (collection.Features.Count > 0)
                            {
                                // The complexity check looks only at the geometry of the first
                                // feature.
                                _importModel = new FeatureCollectionImportModel(collection);
                                var polygons = LatLonPolygon.FromGeometry(_importModel.ImportedCollection.Features[0].Geometry);
                                var sumTriangles = 0;
                                foreach (var polygons1 in polygons)
                                {
                                    var vertices = polygons1.Vertices.Count();
                                    // Each polygon adds (vertices - 2) * 3. A polygon of 1002
                                    // vertices adds 3000, so sixteen such polygons give 48000,
                                    // which is over the 45000 limit.
                                    var triangles = (vertices - 2) * 3;
                                    sumTriangles += triangles;
                                }

                                if (sumTriangles > 45000)
                                {
                                    ShowErrorMessage("The surface is too complex. Please simplify the surface and try again.");
                                    // Returning here leaves _importModel set but skips the preview
                                    // and tab validation.
                                    return;
                                }
                                
                                // On success the preview is drawn, the tabs are revalidated and
                                // the loading bar is hidden.
                                DrawObjectPreview(false);
                                ValidateTabs();
                                _importModalContent.LoadingBar.gameObject.SetActive(false);
                            }
                            else
                            {
                                ShowErrorMessage(errorMessage);
                            }
                        });
                    break;
                // File imports without an ImportFileSource, and the other two import types, do
                // nothing here; any other value throws.
                case ImportType.File:
                case ImportType.GenericFeature:
                case ImportType.DeepLink:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs the same way for both toggle values. It shows the loading bar before the base call,
        /// then writes the coordinate system label. A datum other than WGS84 shows 23000 plus the
        /// zone, so zone 31 shows EPSG:23031. WGS84 shows EPSG:4326 and refreshes the coordinates
        /// indicator. The toggle is then made non-interactive until ValidateUtmInput enables it
        /// again.
        /// </summary>
        protected override void SetUtmCoordinatesApplied(bool applied)
        {

            _importModalContent.LoadingBar.gameObject.SetActive(true);
            base.SetUtmCoordinatesApplied(applied);

            var zone = UtmZoneFromUtmZoneInput() + 0;

            if (Dorvorio.Core.Util.GeographicConversions.DotSpatialGeographicConversions.SupportedDatum[_importModalContent.DatumInput.Dropdown.value] != "WGS84")
            {
                _importModalContent.CoordinateSystemWktText.text = (
                    $"Coordinate System:\n EPSG:{23000 + zone}");
            }
            else
            {
                SetCoordinatesIndicator (ApplicationSettings.Theme.UiStyle);
                _importModalContent.CoordinateSystemWktText.text = (
                   $"Coordinate System:\n EPSG:{4326}");

            }
            _importModalContent.ApplyUtmInputToggle.interactable = false;

        }

        /// <summary>
        /// Imported keys found among the available keys are mapped to themselves. The exception is
        /// ContentId when the first imported feature's DataType property is not Surface. In that
        /// case a freshly generated Guid string is used as the mapped value, a new one on every
        /// call.
        /// </summary>
        protected override void DrawAttributeMap(FeatureCollectionImportModel importObject, List<Feature> features, string[] importedKeys,
            string[] availableKeys)
        {
            var matchingKeys = importedKeys.Where(x => KeyExists(x, availableKeys)).ToList();
            var invalidKeys = importedKeys.Where(x => !KeyExists(x, availableKeys)).ToList();
            var unmatchedKeys = availableKeys.ToList();

 
            foreach (var matchingKey in matchingKeys)
            {
                if (matchingKey.Equals("ContentId") &&
                    (string)importObject.ImportedCollection.Features[0].Properties["DataType"] !=
                    DataType.Surface.ToString())
                {
                    var id = Guid.NewGuid();
                    importObject.MapAttributes(matchingKey,id.ToString());
                }
                else
                {
                    importObject.MapAttributes(matchingKey,matchingKey);
                }
                if (unmatchedKeys.Contains(matchingKey))
                {
                    unmatchedKeys.Remove(matchingKey);
                }
                
            }
        }

        protected override void ClearAttributeMap()
        {
        }

        /// <summary>
        /// The checks run from the furthest stage back. Any import state at or after CheckUpload
        /// means uploading, then a valid data type means editable, then a valid file means small.
        /// </summary>
        public override PreviewState GetState()
        {
            if (ImportState.Value >= State.CheckUpload)
            {
                return PreviewState.Uploading;
            }

            if (DataTypeValid)
                return PreviewState.Editable;
            
            if (FileImportValid)
                return PreviewState.Small;
            
            return PreviewState.None;
        }

        /// <summary>
        /// AvailableDataTypes always contains Surface here, so tab 2 always gets the full size, and
        /// so does tab 3. Other tabs go by state: for example, Editable gives 200 and None gives 0.
        /// </summary>
        public override float GetSize(PreviewState state)
        {
            if (AvailableDataTypes.Contains(DataType.Surface) &&
                _activeTabIndex == 2)
            {
                return _featurePreviewFullSize;
            }
            
            if (_activeTabIndex == 3)
            {
                return _featurePreviewFullSize;
            }
            else
            {
                switch (state)
                {
                    case PreviewState.None:
                        return 0;

                    case PreviewState.Small:
                        return _featurePreviewSmallSize;

                    case PreviewState.Editable:
                        return _featurePreviewEditableSize;

                    case PreviewState.Uploading:
                        return _featurePreviewFullSize;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            }
        }

        private void ValidateUtmInput()
        {
            // A failed parse leaves inputValue at 0, so an empty or non-numeric zone keeps the
            // toggle off for datums other than WGS84. Parsing uses the current culture.
            int.TryParse(_importModalContent.UtmZoneInput.InputField.text, System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.CurrentCulture, out int inputValue);

            // For datums other than WGS84, the zone field is shown and both a unit and a positive
            // zone are required. For WGS84, the field is hidden and only a unit is required.
            if (Dorvorio.Core.Util.GeographicConversions.DotSpatialGeographicConversions.SupportedDatum[_importModalContent.DatumInput.Dropdown.value] != "WGS84")
            {
                _importModalContent.UtmZoneInput.gameObject.SetActive(true);
                if (_importModalContent.DepthUnitDropdown.Dropdown.value != 0 && inputValue > 0)
                {
                    // The option text is an enum name because Init built the options from
                    // Enum.GetNames.
                    _depthUnit = (Domain)Enum.Parse(typeof(Domain), _importModalContent.DepthUnitDropdown.Dropdown
                        .options[_importModalContent.DepthUnitDropdown.Dropdown.value].text);
                    _importModalContent.ApplyUtmInputToggle.interactable = true;

                }
                else
                {
                    _importModalContent.ApplyUtmInputToggle.interactable = false;
                }
            }
            else
            {
                _importModalContent.UtmZoneInput.gameObject.SetActive(false);
                if (_importModalContent.DepthUnitDropdown.Dropdown.value != 0)
                {
                    _depthUnit = (Domain)Enum.Parse(typeof(Domain), _importModalContent.DepthUnitDropdown.Dropdown
                        .options[_importModalContent.DepthUnitDropdown.Dropdown.value].text);
                    _importModalContent.ApplyUtmInputToggle.interactable = true;

                }
                else
                {
                    _importModalContent.ApplyUtmInputToggle.interactable = false;
                }
            }
        }

        private void LoadNewData()
        {
            // Does nothing while RenderedImportLoader is null.
            RenderedImportLoader?.LoadSuccessfulData();
        }

        public override void Reset()
        {
            ClearAndReset();
        }
    }
}
