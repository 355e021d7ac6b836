/*
 * Maps DataType values to display names, sprites and geometry kinds, parses them back from several
 * string forms, and builds the context menu rows shown when several map objects are selected.
 * Names come from two lower-case lookup tables that the public Name overloads pick between and
 * optionally capitalize. Sprites and geometry come from switches over the same enum, and a
 * free-text best-fit parser feeds the sprite lookup for loose names. GeoType feeds
 * AvailableSettings, so a data type's geometry decides its layer settings model. The menu builder
 * reuses one static list as scratch space, clearing it on every call and returning a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using UnityEngine;
using Wellbore = Dorvorio.Pres.MapObjects.Wellbore;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapLayers
{
    public static class DataTypeExtensions
    {
        /// <summary>
        /// Caps how many wellbores the multi-object menu sends to the well view; the menu label
        /// gets a "(max 10)" suffix only when the selection is larger.
        /// </summary>
        public const int WellViewMaxCap = 10;
        /// <summary>
        /// Caps how many objects the compare row hands to the compare panel; as with the well view,
        /// the suffix appears only when the selection exceeds the cap.
        /// </summary>
        public const int ComparePanelMaxCap = 10;
        
        /// <summary>
        /// Any count other than exactly 1 selects the plural, so 0 and 5 both give "fields" for
        /// Field while 1 gives "field"; negative counts are also plural.
        /// </summary>
        public static string Name(this DataType dataType,bool capitalized = false, int count = 1) => Name(dataType, capitalized, count != 1);
        
        /// <summary>
        /// Picks the singular or plural table, then passes the text through the string extension
        /// Capitalize only when capitalized is true.
        /// </summary>
        public static string Name(this DataType dataType, bool capitalized, bool plural)
        {
            var name = plural ? dataType.NamePluralLowerCase() : dataType.NameSingleLowerCase();
            
            if (capitalized)
                name = name.Capitalize();
            
            return name;
        }
        /// <summary>
        /// Singular lower-case table. Some entries have the same text as the plural table, such as
        /// "structural elements" and "BAA". Any value not listed, including CustomPolygon, which
        /// GeoType accepts, throws NotImplementedException with the value's name, so a new enum
        /// member needs an entry here and in the plural table.
        /// </summary>
        private static string NameSingleLowerCase(this DataType dataType) => dataType switch
        {
            DataType.StructuralElements => "structural elements",
            DataType.Boundary => "faults and boundaries",
            DataType.PlayOutline => "published play outlines",
            DataType.Prospect => "prospect",
            DataType.Surface => "surface",
            DataType.Licence => "licence",
            DataType.Field => "field",
            DataType.Discovery => "discovery",
            DataType.MainFacility => "facility",
            DataType.Wellbore => "wellbore",
            DataType.Pipeline => "pipeline",
            DataType.Company => "company",
            DataType.ApplicationArea => "application",
            DataType.UnitedStatesGeography => "paleo geography",
            DataType.Blocks => "block",
            DataType.Quadrants => "quadrant",
            DataType.SubArea => "sub area",
            DataType.ApaArea => "apa area",
            DataType.PowerLine => "powerline",
            DataType.ConcessionArea => "concession area",
            DataType.StudyArea => "study area",
            DataType.SurveyArea => "survey area",
            DataType.SurveyLine => "survey line",
            DataType.DeepSeaMineral => "deep sea minerals",
            DataType.Baa => "BAA",
            DataType.Coral => "coral",
            DataType.Documents => "document",
            DataType.ProductionProfile => "production profile",
            DataType.NotSet => "not set",
            _ => throw new NotImplementedException(dataType.ToString())
        };
        
        /// <summary>
        /// Plural counterpart of the singular table, covering the same set of values; the two must
        /// stay in step or Name throws for one form only.
        /// </summary>
        private static string NamePluralLowerCase(this DataType dataType) => dataType switch
        {
            DataType.Field => "fields",
            DataType.Licence => "licences",
            DataType.Wellbore => "wellbores",
            DataType.MainFacility => "facilities",
            DataType.Company => "companies",
            DataType.Discovery => "discoveries",
            DataType.Pipeline => "pipelines",
            DataType.Prospect => "prospects",
            DataType.StructuralElements => "structural elements",
            DataType.Boundary => "faults and boundaries",
            DataType.PlayOutline => "published play outlines",
            DataType.Surface => "surfaces",
            DataType.ApplicationArea => "applications",
            DataType.UnitedStatesGeography => "paleo geography",
            DataType.Blocks => "blocks",
            DataType.Quadrants => "quadrants",
            DataType.SubArea => "subareas",
            DataType.ApaArea => "apa areas",
            DataType.PowerLine => "powerlines",
            DataType.ConcessionArea => "concession areas",
            DataType.StudyArea => "study areas",
            DataType.SurveyArea => "survey areas",
            DataType.SurveyLine => "survey lines",
            DataType.DeepSeaMineral => "deep sea minerals",
            DataType.Baa => "BAA",
            DataType.NotSet => "not set",
            DataType.Coral => "corals",
            DataType.Documents => "documents",
            DataType.ProductionProfile => "production profiles",
            _ => throw new NotImplementedException(dataType.ToString())
        };
        
        
        
        /// <summary>
        /// Guesses a data type from free text by lower-casing it and testing substrings in a fixed
        /// order; the first hit wins, so the order is part of the behaviour. For example "Field
        /// discovery wells" reaches the "field" test before "discovery" and returns Field, while
        /// "Licence application" returns Licence. Null becomes an empty string and, like any text
        /// with no hit, yields NotSet.
        /// </summary>
        public static DataType TryParseBestFit(string dataTypeName)
        {
            var name = dataTypeName?.ToLower() ?? string.Empty;
            if (name.Contains("wellbore"))
                return DataType.Wellbore;
            // The stem "facilit" catches both "facility" and "facilities"; the "licen" test below
            // likewise covers both the licence and license spellings.
            if(name.Contains("facilit"))
                return DataType.MainFacility;
            if (name.Contains("field"))
                return DataType.Field;
            if (name.Contains("discovery"))
                return DataType.Discovery;
            if (name.Contains("licen"))
                return DataType.Licence;
            if(name.Contains("application"))
                return DataType.ApplicationArea;
            if (name.Contains("prospect"))
                return DataType.Prospect;
            if (name.Contains("play"))
                return DataType.PlayOutline;
            if(name.Contains("paleo"))
                return DataType.UnitedStatesGeography;
            if (name.Contains("structural"))
                return DataType.StructuralElements;
            if(name.Contains("fault"))
                return DataType.Boundary;
            if (name.Contains("pipeline"))
                return DataType.Pipeline;
            // Plural and compound forms also match, since "blocks" contains "block".
            if (name.Contains("block"))
                return DataType.Blocks;
            if (name.Contains("quadrant"))
                return DataType.Quadrants;
            if (name.Contains("subarea"))
                return DataType.SubArea;
            if (name.Contains("apa area"))
                return DataType.ApaArea;
            if (name.Contains("powerline"))
                return DataType.PowerLine;
            if (name.Contains("concession area"))
                return DataType.ConcessionArea;
            if (name.Contains("study area"))
                return DataType.StudyArea;
            if (name.Contains("survey area"))
                return DataType.SurveyArea;
            if (name.Contains("survey line"))
                return DataType.SurveyLine;
            if (name.Contains("deep sea mineral"))
                return DataType.DeepSeaMineral;
            // As a three-letter stem, "baa" is only reached when every earlier keyword has missed.
            if (name.Contains("baa"))
                return DataType.Baa;
            if (name.Contains("coral"))
                return DataType.Coral;
            // Surface, Company, Documents and ProductionProfile have no keyword above, so this
            // parser never returns them.
            return DataType.NotSet;
        }

        /// <summary>
        /// Tool names are checked before data types: text containing "poly" or "ruler" gets the
        /// polygon or ruler UI icon, so "polygon layer" never reaches the best-fit parser.
        /// Otherwise the best-fit result goes to Sprite, where NotSet ends on the boulder fallback
        /// icon.
        /// </summary>
        public static Sprite TryGetSprite(this string dataTypeName)
        {
            var name = dataTypeName?.ToLower() ?? string.Empty;
            if(name.Contains("poly"))
                return ApplicationSettings.Theme.UiStyle.UiIcons.Polygon;
            if (name.Contains("ruler"))
                return ApplicationSettings.Theme.UiStyle.UiIcons.Ruler;
            return TryParseBestFit(dataTypeName).Sprite();
        }

        /// <summary>
        /// Icons are read from the current theme on every call. Several types share an icon:
        /// ApplicationArea uses the licence icon, SurveyLine the pipeline icon, and ConcessionArea,
        /// StudyArea and SurveyArea the sub-area icon. Anything unlisted, such as NotSet or
        /// UnitedStatesGeography, gets the boulder icon instead of throwing.
        /// </summary>
        public static Sprite Sprite(this DataType dataType)
        {
            var iconSet = ApplicationSettings.Theme.UiStyle.DataTypeIcons;
            return dataType switch
            {
                DataType.StructuralElements => iconSet.StructuralElements,
                DataType.Boundary => iconSet.FaultsAndBoundaries,
                DataType.PlayOutline => iconSet.PublishedPlayOutlines,
                DataType.Prospect => iconSet.Prospect,
                DataType.Licence => iconSet.Licence,
                DataType.Field => iconSet.Field,
                DataType.Discovery => iconSet.Discovery,
                DataType.MainFacility => iconSet.MainFacility,
                DataType.Wellbore => iconSet.Wellbore,
                DataType.Pipeline => iconSet.Pipeline,
                DataType.SurveyLine => iconSet.Pipeline,
                DataType.Surface => iconSet.GeoSurface,
                DataType.Company => iconSet.Company,
                DataType.ApplicationArea => iconSet.Licence,
                DataType.Blocks => iconSet.Blocks,
                DataType.Quadrants => iconSet.Quadrants,
                DataType.SubArea => iconSet.SubAreas,
                DataType.ApaArea => iconSet.Blocks,
                DataType.PowerLine => iconSet.PowerLine,
                DataType.ConcessionArea => iconSet.SubAreas,
                DataType.StudyArea => iconSet.SubAreas,
                DataType.SurveyArea => iconSet.SubAreas,
                DataType.DeepSeaMineral => iconSet.PossibleCoral,
                DataType.Baa => iconSet.BAA,
                DataType.Coral => iconSet.Coral,
                _ => iconSet.Boulder
            };
        }

        /// <summary>
        /// Only the polygon and linear ruler tools have their own icons; every other tool type
        /// falls back to the data-type boulder icon.
        /// </summary>
        public static Sprite Sprite(this MapTools.ToolType toolType)
        {
            var iconSet = ApplicationSettings.Theme.UiStyle;
            return toolType switch
            {
                MapTools.ToolType.Polygon => iconSet.UiIcons.Polygon,
                MapTools.ToolType.LinearRuler => iconSet.UiIcons.Ruler,
                _ => iconSet.DataTypeIcons.Boulder
            };
        }
        
        /// <summary>
        /// Unknown and any other geometry kind fall back to the circle icon.
        /// </summary>
        public static Sprite Sprite(this GeoType geoType)
        {
            var iconSet = ApplicationSettings.Theme.UiStyle.UiIcons;
            return geoType switch
            {
                global::Dorvorio.Shared.Models.GeoJson.GeoType.Point => iconSet.Point,
                global::Dorvorio.Shared.Models.GeoJson.GeoType.Line => iconSet.Line,
                global::Dorvorio.Shared.Models.GeoJson.GeoType.Polygon => iconSet.Polygon,
                _ => iconSet.Circle
            };
        }
        
        /// <summary>
        /// Unlike TryParseBestFit and Parse, this matches whole strings exactly and
        /// case-sensitively, accepting both spaced display text and joined identifier forms, so
        /// "field" or "Fields" miss. A miss, including null, logs an error through Unity's Debug
        /// and returns NotSet rather than throwing.
        /// </summary>
        public static DataType GetDataType(this string dataTypeString)
        {
            return dataTypeString switch
            {
                "Field" => DataType.Field,
                "Licence" => DataType.Licence,
                "Wellbore" => DataType.Wellbore,
                "Facility" => DataType.MainFacility,
                "Discovery" => DataType.Discovery,
                "Pipeline" => DataType.Pipeline,
                "Prospect" => DataType.Prospect,
                "StructuralElement" or "Structural Elements" => DataType.StructuralElements,
                "Faults and Boundaries" => DataType.Boundary,
                "FaultsBoundary" => DataType.Boundary,
                "PlayOutline" => DataType.PlayOutline,
                "Published Play Outlines" => DataType.PlayOutline,
                "PublishedPlayOutlines" => DataType.PlayOutline,
                "Surface" => DataType.Surface,
                "Geological Surface" => DataType.Surface,
                "Company" => DataType.Company,
                "Block" => DataType.Blocks,
                "Quadrant" => DataType.Quadrants,
                "SubArea" => DataType.SubArea,
                "Apa Application Area" or "Application Areas" or "ApplicationArea" or "Application Area" or "Application" => DataType.ApplicationArea,
                "ApaArea" => DataType.ApaArea,
                "PowerLine" => DataType.PowerLine,
                "ConcessionArea" => DataType.ConcessionArea,
                "StudyArea" => DataType.StudyArea,
                "SurveyArea" => DataType.SurveyArea,
                "SurveyLine" => DataType.SurveyLine,
                "DeepSeaMineral" => DataType.DeepSeaMineral,
                "Baa" => DataType.Baa,
                "Coral" => DataType.Coral,
                _ => UnparsableDataType(dataTypeString)
            };

            DataType UnparsableDataType(string dataTypeString)
            {
                Debug.LogError($"DataType {dataTypeString} out of range");
                return DataType.NotSet;
            }
        }
        
        /// <summary>
        /// NotSet maps to Unknown. Any unlisted value, such as Documents or ProductionProfile,
        /// throws ArgumentOutOfRangeException, so callers that may pass those must filter or catch
        /// first.
        /// </summary>
        public static GeoType GeoType(this DataType dataType)
        {
            switch (dataType)
            {
                case DataType.MainFacility:
                case DataType.Wellbore:
                case DataType.Company:
                case DataType.DeepSeaMineral:
                case DataType.Coral:
                    return global::Dorvorio.Shared.Models.GeoJson.GeoType.Point;

                case DataType.StructuralElements:
                case DataType.PlayOutline:
                case DataType.Prospect:
                case DataType.Surface:
                case DataType.Licence:
                case DataType.Field:
                case DataType.Discovery:
                case DataType.UnitedStatesGeography:
                case DataType.ApplicationArea:
                case DataType.Blocks:
                case DataType.Quadrants:
                case DataType.SubArea:
                case DataType.ApaArea:
                case DataType.ConcessionArea:
                case DataType.StudyArea:
                case DataType.SurveyArea:
                case DataType.Baa:
                case DataType.CustomPolygon:
                    return global::Dorvorio.Shared.Models.GeoJson.GeoType.Polygon;

                case DataType.Boundary:
                case DataType.Pipeline:
                case DataType.PowerLine:
                case DataType.SurveyLine:
                    return global::Dorvorio.Shared.Models.GeoJson.GeoType.Line;
                
                case DataType.NotSet:
                    return global::Dorvorio.Shared.Models.GeoJson.GeoType.Unknown;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
            }
        }

        /// <summary>
        /// Chains with GeoType: for example, Wellbore gives Point and therefore
        /// LayerSettingsModel.Point. Unknown and any value not listed yield None.
        /// </summary>
        public static LayerSettingsModel AvailableSettings(this GeoType geoType)
        {
            switch (geoType)
            {
                case global::Dorvorio.Shared.Models.GeoJson.GeoType.Point:
                    return LayerSettingsModel.Point;
                
                case global::Dorvorio.Shared.Models.GeoJson.GeoType.Line:
                    return LayerSettingsModel.Line;
                
                case global::Dorvorio.Shared.Models.GeoJson.GeoType.Polygon:
                    return LayerSettingsModel.Polygon;
                
                default:
                    return LayerSettingsModel.None;
            }
        }

        /// <summary>
        /// Builds the rows in a fixed order: export, well view (wellbores only), compare (any type
        /// but NotSet), move to layer (only when some object is writable), then save to cloud
        /// (NotSet only). A lazy sequence is materialized once so that no action re-runs its query,
        /// while an incoming array is used as is. The returned array is a copy of the shared cache,
        /// so clearing the cache on the next call leaves earlier results intact.
        /// </summary>
        public static IMenuRow[] GetDataTypeMultiObjectActions (DataType dataType, IEnumerable<MapObject> mapObjects)
        {
            _optionsCache.Clear();
            var userInterfaceIcons = ApplicationSettings.Theme.UiStyle;

            var enumerable = mapObjects as MapObject[] ?? mapObjects.ToArray();
            
            _optionsCache.Add(new LabeledAction("Export as Shapefile", userInterfaceIcons.UiIcons.Export, () =>
            {
                // Every data type exports under the same base name passed here, and the list
                // handed over is a new copy of the selection.
                ContentManager.Instance.ExportMapObjectApi(enumerable.ToList(), "prospects_export");
            }));

            bool IsAdmin(MapObject mapObject) => PermissionCheck(mapObject, true);
            bool CanWrite(MapObject mapObject) => PermissionCheck(mapObject, false);
            
            //only allow non-read only users to manage selection or layer
            bool PermissionCheck(MapObject mapObject, bool adminOnly)
            {
                // Permission comes from the data source of the layer's parent content; a missing
                // data source or permission loader counts as allowed.
                var dataSource = mapObject.Layer.Parent.Content.GetDataSource();
                var loader = dataSource?.PermissionLoader;
                if (loader == null)
                    return true;

                // With a loader present, nothing is allowed until permissions have loaded. After
                // that, write access suffices, and admin access counts only when adminOnly is set.
                // Example: with permissions loaded, CanWrite false and IsAdmin true, an admin
                // check gives true and a write check gives false.
                return loader.HasPermissionsLoaded && ((adminOnly && loader.Permissions.IsAdmin) || loader.Permissions.CanWrite);
            }

            if (dataType == DataType.Wellbore)
            {
                var appendix = $"Open in Well view";
                // Example: 15 wellbores give the label "Open in Well view (max 10)", and the
                // action opens only the first 10.
                if(enumerable.Length > WellViewMaxCap)
                    appendix += $" (max {WellViewMaxCap})";
                _optionsCache.Add(new LabeledAction(appendix, userInterfaceIcons.DataTypeIcons.Wellbore, () =>
                {
                    // Cast throws InvalidCastException if any of the first ten objects is not a
                    // Wellbore, so this data type requires a Wellbore-only selection.
                    CameraManager.Instance.OpenWellView(enumerable.Take(WellViewMaxCap).Cast<Wellbore>().ToArray());
                }));
            }

            if (dataType != DataType.NotSet)
            {
                var appendix = $"Compare Info Panels";
                if(enumerable.Length > ComparePanelMaxCap)
                    appendix += $" (max {ComparePanelMaxCap})";
                _optionsCache.Add(new LabeledAction(appendix, userInterfaceIcons.UiIcons.Info, () =>
                {
                    // Takes the selection in its given order, so with more than ten objects only
                    // the first ten get panels.
                    var array = enumerable.Take(ComparePanelMaxCap).ToArray();
                    
                    ComparePanel.Create(array);
                }));
            }
            
            // Filters with the write check, so objects whose loader has not finished loading are
            // left out; if none remain, the move row is not offered at all.
            var writeMapObjects = enumerable.Where(CanWrite).ToArray();
            
            if(writeMapObjects.Length > 0)
            {
                var popupContainer = UiManager.Instance.Canvases.MainCanvas.PopupsContainer;
                // The popup is fetched lazily by the first delegate and set up by the second,
                // which tells it the data type and how many objects will move.
                _optionsCache.Add(new SubMenu(
                    name: "Move to layer",
                    icon: userInterfaceIcons.UiIcons.ChangeLayer,
                    (() => popupContainer.GetPopup<ChangeObjectLayerPopup>()), 
                    popup =>
                {
                    (popup as ChangeObjectLayerPopup).InitMultiple(dataType, writeMapObjects.Length);
                    (popup as ChangeObjectLayerPopup).OnMoveLayer += layer =>
                    {
                        // Each object's current sublayer is looked up by its layer's content id
                        // and passed as the source, along with the chosen target layer. Only the
                        // writable objects are moved, even if the selection held more.
                        foreach (var mapObject in writeMapObjects)
                        {
                            IEditableSublayer subLayer = ContentManager.Instance.ContentFactory.GetSubLayerById(mapObject.Layer.ContentId);
                            DataManager.Instance.MoveItemToNewSublayer(mapObject.ContentId, subLayer, layer);
                        }
                        // The selection is cleared once after all moves, not per object.
                        SelectionManager.Instance.ClearSelection();
                    };
                }));
            }

            switch (dataType)
            {
                case DataType.NotSet:
                    // Only objects with no data type get this row; it hands the whole selection to
                    // the geometry import flow of the import modal.
                    _optionsCache.Add(new LabeledAction("Save to cloud", userInterfaceIcons.UiIcons.SaveToCloud, () =>
                    {
                        UiManager.Instance.Canvases.MainCanvas.ModalsContainer
                            .GetModal<ImportModal>()
                            .ShapeImport
                            .OpenAndInitGeometryImport(enumerable);
                    }));
                    break;
                case DataType.Prospect:
                    break;
            }

            return _optionsCache.ToArray();
        }
        
        /// <summary>
        /// Scratch list shared by every call of the menu builder; it is cleared at the start of
        /// each call and only leaves the class as a copy.
        /// </summary>
        private static readonly List<IMenuRow> _optionsCache = new List<IMenuRow>();

        /// <summary>
        /// Groups by data type, keeping input order within each group. Example: [wellbore A, field
        /// B, wellbore C] gives Wellbore → [A, C] and Field → [B]. Because the keys are distinct,
        /// Add never sees a duplicate, and empty input gives an empty dictionary. Each key rescans
        /// the whole input, so the work grows with items times distinct types.
        /// </summary>
        public static Dictionary<DataType, IMapObjectIdentifier[]> GetDataTypeSorted(this IEnumerable<IMapObjectIdentifier> mapObjects)
        {
            var dict = new Dictionary<DataType, IMapObjectIdentifier[]>();

            var enumerable = mapObjects as IMapObjectIdentifier[] ?? mapObjects.ToArray();
            foreach (var dataType in enumerable.Select(m => m.DataType).Distinct())
            {
                dict.Add(dataType, enumerable.Where(m => m.DataType == dataType).ToArray());
            }
            
            return dict;
        }

        /// <summary>
        /// A new array is built on each access, so callers may change it freely. Of the values used
        /// elsewhere in this file, it leaves out SurveyArea, SurveyLine, DeepSeaMineral, Documents,
        /// ProductionProfile, CustomPolygon and NotSet.
        /// </summary>
        public static DataType[] All =>
            new[]
            {
                DataType.StructuralElements,
                DataType.Boundary,
                DataType.PlayOutline,
                DataType.Prospect,
                DataType.Surface,
                DataType.Licence,
                DataType.Field,
                DataType.Discovery,
                DataType.MainFacility,
                DataType.Wellbore,
                DataType.Pipeline,
                DataType.Company,
                DataType.UnitedStatesGeography,
                DataType.ApplicationArea,
                DataType.Blocks,
                DataType.Quadrants,
                DataType.SubArea,
                DataType.ApaArea,
                DataType.PowerLine,
                DataType.ConcessionArea,
                DataType.StudyArea,
                DataType.Baa,
                DataType.Coral
            };

        /// <summary>
        /// Also rebuilt on every access; it holds the same values as All except Company, in a
        /// different order.
        /// </summary>
        public static DataType[] VisualizableDataTypes => new[]
        {
            DataType.Wellbore,
            DataType.MainFacility,
            DataType.Field,
            DataType.Discovery,
            DataType.Licence,
            DataType.ApplicationArea,
            DataType.PlayOutline,
            DataType.Prospect,
            DataType.Surface,
            DataType.UnitedStatesGeography,
            DataType.Pipeline,
            DataType.StructuralElements,
            DataType.Boundary,
            DataType.Blocks,
            DataType.Quadrants,
            DataType.SubArea,
            DataType.ApaArea,
            DataType.PowerLine,
            DataType.ConcessionArea,
            DataType.StudyArea,
            DataType.Baa,
            DataType.Coral
        };

        /// <summary>
        /// Matches enum member names case-insensitively, so "wellbore" gives Wellbore; empty, null
        /// or unmatched text gives NotSet. Enum.TryParse also accepts numeric text, which converts
        /// to that underlying value whether or not a member has it.
        /// </summary>
        public static DataType Parse(this string dataTypeString)
        {
            return string.Empty != dataTypeString && Enum.TryParse(dataTypeString, true, out DataType result) ? 
                result : 
                DataType.NotSet;
        }
        
        /// <summary>
        /// Same rules as Parse, but the fallback is DataKind.Layer, so empty or unrecognized text
        /// is treated as a layer.
        /// </summary>
        public static DataKind ParseKind(this string dataKindString)
        {
            return string.Empty != dataKindString && Enum.TryParse(dataKindString, true, out DataKind result) ? 
                result : 
                DataKind.Layer;
        }
    }
}
