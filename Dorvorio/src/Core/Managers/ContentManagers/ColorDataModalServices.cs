/*
 * Loads color content from the cloud search service and keeps it in step with the shared
 * ColorManager. Saved color mappings are rebuilt into CustomColorMappings, and RGB preset colors
 * are folded into per-attribute "Default" mappings held in ColorManager's preset lists. The
 * constructor chains the two searches, so the RGB fetch starts only from the mapping search's
 * callback, whatever that search's result. Each RGB color, whether fetched or built from the fixed
 * status, drilling and phase tables, passes through AddToColorMapping. That method either extends
 * the existing Default mapping for the color's Type or creates one and records its id. The save,
 * edit and delete methods serialize items to UTF-8 JSON, send them through the session's web
 * client, and report back through the public Action fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Models.API.Content;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Constructing the instance starts the cloud loads at once, so the first access to the
    /// singleton triggers network requests.
    /// </summary>
    public class ColorDataModalServices : Singleton<ColorDataModalServices>
    {
        /// <summary>
        /// Raised after a successful RGB load only when GetCosmosColorData was called without
        /// isFromModal, so a reload started from the modal does not raise it.
        /// </summary>
        public Action GotColorDataFromCosmos;
        public Action OnColorRgbSaved;
        public Action OnColorRgbDeleted;
        /// <summary>
        /// OnSaved passes true or false here, depending on whether the create-and-upload request
        /// succeeded.
        /// </summary>
        public Action<bool> OnNewColorMappingAdded;
        /// <summary>
        /// OnEdited passes true or false here, depending on whether the upload of the edited
        /// mapping succeeded.
        /// </summary>
        public Action<bool> OnColorMappingEdited;
        
        /// <summary>
        /// Cleared and refilled on each non-empty mapping search, and left untouched when the
        /// search fails or returns no items; DeleteColorMapping also removes entries from it.
        /// </summary>
        public List<ColorMapping> CustomColorMappings { get; }
        public Dictionary<string, bool> ColorSectionOptionDrawerOpenState = new Dictionary<string, bool>();
        /// <summary>
        /// Every mapping passed to EditColorMapping is appended here before its upload, and nothing
        /// in this class removes entries.
        /// </summary>
        public readonly List<ColorMapping> EditMapSectionMapping = new List<ColorMapping>();

        /// <summary>
        /// Startup loads in a fixed order: mappings first, then RGB presets. The presets are
        /// fetched also when no mapping came back (a tenant without custom mappings), since their
        /// arrival is what lets startup continue.
        /// </summary>
        public ColorDataModalServices()
        {
            // Created before the search starts so the response callback can clear and fill it.
            CustomColorMappings = new List<ColorMapping>();
            GotMappedColorFromCloud(onSuccess =>
            {
                if (!onSuccess)
                    Debug.LogError("Failed to get Mapped Color from Cosmos");

                GetCosmosColorData(onComplete =>
                {
                    if (!onComplete)
                        Debug.LogError("Failed to get Color Data from Cosmos");
                });
            });
        }

        /// <summary>
        /// Searches for every item whose ContentType is ColorRGB. On success it feeds each item
        /// into the Default mappings and into ColorManager.PresetRGBColor, then appends the
        /// hard-coded presets. PresetRGBColor is appended to, not cleared, so each successful call
        /// adds its items again.
        /// </summary>
        public void GetCosmosColorData(Action<bool> onSuccess, bool isFromModal = false)
        {
            // A single "and" clause: ContentType equals ColorRGB.
            var queryParameter = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "ColorRGB"),
            };

            var filter = new SearchFilterDto(queryParameter);
            SessionManager.Instance.WebClient.Search(filter, ((request, response) =>
            {
                if (response.IsNonNullAndSuccess())
                {
                    // The response wraps the items in a result field, and that field's text is
                    // parsed a second time as the actual ColorRGB array.
                    var getColorDataResult =
                        JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                    var colorRgbList =
                        JsonConvert.DeserializeObject<ColorRGB[]>(getColorDataResult.result.ToString());
                    
                    foreach (var colorRgb in colorRgbList)
                    {
                        // For each item, the mapping is updated before the color joins
                        // PresetRGBColor.
                        AddToColorMapping(colorRgb);
                        Singleton<ColorManager>.Instance.PresetRGBColor.Add(colorRgb);
                    }

                    // Runs after the fetched colors, so a hard-coded color whose Type matches a
                    // fetched one extends the Default mapping that the fetched color found or
                    // created.
                    AddHardCodedPresetColorToMapping();
                    // Called once, after every color, fetched and hard-coded, has been added.
                    Singleton<ColorManager>.Instance.AddToPresetColorMapping();
                    
                    if (!isFromModal)
                        GotColorDataFromCosmos?.Invoke();

                    onSuccess?.Invoke(true);
                }
                else
                {
                    // On failure the mappings and PresetRGBColor are left unchanged and false is
                    // reported.
                    Debug.LogError("GetCosmosColorData failed. " + response.FormatMessage());
                    onSuccess?.Invoke(false);
                }
            }));
        }

        /// <summary>
        /// Finds the preset mapping whose DataAttributeName equals the color's Type, ignoring case,
        /// and whose Name is exactly "Default". For example, a color with Type "status" and Name
        /// "producing" extends an existing "Status" Default mapping under the key "producing". If
        /// no such mapping exists, a new Default mapping with a fresh Guid is created for that
        /// Type.
        /// </summary>
        private void AddToColorMapping(ColorRGB color)
        {
            var presetValueMapping = Singleton<ColorManager>.Instance.PresetColorMappings.FirstOrDefault(x =>
                string.Equals(x.DataAttributeName, color.Type, StringComparison.OrdinalIgnoreCase) && x.Name=="Default");

            if (presetValueMapping != null)
            {
                // The mapped value refers to the color by its ContentId rather than by its RGB
                // value.
                presetValueMapping.AddUpdateMapping(color.Name, new ColorFromLibrary(color.ContentId));
                // The mapping's setting is registered as active (true) every time a color is added
                // to it.
                Singleton<ColorManager>.Instance.AddUpdateColorMappingSetting(presetValueMapping.DataAttributeName,
                    presetValueMapping.ContentId, true);
            }
            else
            {
                var presetMapping = new ColorMapping(Guid.NewGuid(), "Default", string.Empty,
                    color.Type);

                presetMapping.AddUpdateMapping(color.Name, new ColorFromLibrary(color.ContentId));
                if (presetMapping.Name == "Default")
                {
                    // Checked ignoring case. When an entry exists, its id is replaced; only the
                    // add branch records the new id in DefaultGuidActiveState, marked active.
                    if (Singleton<ColorManager>.Instance.DefaultGuid.Keys.Contains(presetMapping.DataAttributeName,
                            StringComparer.OrdinalIgnoreCase))
                    {
                        Singleton<ColorManager>.Instance.DefaultGuid[presetMapping.DataAttributeName] =
                            presetMapping.ContentId;
                    }
                    else
                    {
                        Singleton<ColorManager>.Instance.DefaultGuid.Add(presetMapping.DataAttributeName,
                            presetMapping.ContentId);
                        Singleton<ColorManager>.Instance.DefaultGuidActiveState.Add(presetMapping.ContentId, true);
                    }
                }

                // Once in the preset list, this mapping is found and extended by the next color
                // with the same Type.
                Singleton<ColorManager>.Instance.PresetColorMappings.Add(presetMapping);
                Singleton<ColorManager>.Instance.AddUpdateColorMappingSetting(presetMapping.DataAttributeName,
                    presetMapping.ContentId, true);
            }
        }

        /// <summary>
        /// Builds ColorRGB items from three fixed tables, filed under the attribute names Status,
        /// IsDrilling and Phase, and runs them through the same path as fetched colors. Each call
        /// creates a new Guid for every color, so a second call adds another set of entries with
        /// different ids to PresetRGBColor.
        /// </summary>
        private void AddHardCodedPresetColorToMapping()
        {
            var itemsToAdd = new List<ColorRGB>();

            itemsToAdd.AddRange(CurrentActivityStatusColors().Select(keyVal =>
                new ColorRGB(Guid.NewGuid(), "Status",
                    keyVal.Key, keyVal.Value)).ToList());

            itemsToAdd.AddRange(WellboreIsDrillingColors().Select(keyVal =>
                new ColorRGB(Guid.NewGuid(), "IsDrilling",
                    keyVal.Key, keyVal.Value)));
            
            itemsToAdd.AddRange(LicencePhase().Select(keyVal =>
                new ColorRGB(Guid.NewGuid(), "Phase",
                    keyVal.Key, keyVal.Value)));

            foreach (var colorRgb in itemsToAdd)
            {
                AddToColorMapping(colorRgb);
                Singleton<ColorManager>.Instance.PresetRGBColor.Add(colorRgb);
            }
        }

        private Dictionary<string, RGB> CurrentActivityStatusColors()
        {
            return new Dictionary<string, RGB>
            {
                { "approved for production", UnityEngine.Color.yellow.ToRgb() },
                { "producing", UnityEngine.Color.green.ToRgb() },
                { "shut down", UnityEngine.Color.red.ToRgb() },
                { "active", UnityEngine.Color.green.ToRgb() },
                { "inactive", UnityEngine.Color.red.ToRgb() },
            };
        }

        /// <summary>
        /// Keys are the text forms of a boolean; "false" maps to Unity's Color.clear, whose
        /// components are all zero.
        /// </summary>
        private Dictionary<string, RGB> WellboreIsDrillingColors()
        {
            return new Dictionary<string, RGB>
            {
                { "true", UnityEngine.Color.yellow.ToRgb() },
                { "false", UnityEngine.Color.clear.ToRgb() },
            };
        }

        private Dictionary<string, RGB> LicencePhase()
        {
            return new Dictionary<string, RGB>
            {
                { "production", UnityEngine.Color.green.ToRgb() },
                { "production extended", UnityEngine.Color.green.ToRgb() },
                { "initial", UnityEngine.Color.yellow.ToRgb() },
                { "initial extended", UnityEngine.Color.yellow.ToRgb() },
            };
        }
        
        /// <summary>
        /// Creates a new cloud item under the color's ContentId and ContentType and uploads its
        /// JSON as the RGB file. Unlike EditColorRgb, it does not touch the local mappings. On
        /// failure it only logs, so OnColorRgbSaved fires only on success.
        /// </summary>
        public void SaveColorRgb(ColorRGB newColorRgb)
        {
            string serializedColorMap = JsonConvert.SerializeObject(newColorRgb);
            var data = System.Text.Encoding.UTF8.GetBytes(serializedColorMap);
            
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(
                newColorRgb.ContentId, newColorRgb.ContentType, data, FileNameConstants.ColorRgbFileName,((request, response) =>
            {
                if (response.IsSuccess)
                {
                    Debug.Log("New color Rgb saved Successfully");
                    OnColorRgbSaved?.Invoke();
                }
                else
                {
                    Debug.LogError("Color Rgb was not saved with error message: " + response.FormatMessage());
                }
            }));
        }

        public void EditColorRgb(ColorRGB editColorRgb)
        {
            // The local Default mapping is updated before the upload is sent, so it keeps the
            // change even if the upload fails; OnEditedRgb only logs the outcome.
            AddToColorMapping(editColorRgb);
            var serializedObject = JsonConvert.SerializeObject(editColorRgb);
            var data = System.Text.Encoding.UTF8.GetBytes(serializedObject);

            SessionManager.Instance.WebClient.AddToCosmos(
                editColorRgb.ContentId, FileNameConstants.ColorRgbFileName, data, OnEditedRgb);
        }

        private void OnEditedRgb(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsNonNullAndSuccess())
            {
                Debug.Log("Color Rgb Updated Successfully");
                return;
            }
            Debug.LogError("Color Rgb was not able to update with error message: " + response.FormatMessage());
        }

        /// <summary>
        /// Only the cloud item is removed; nothing here removes the color from PresetRGBColor or
        /// from its Default mapping.
        /// </summary>
        public void DeleteRgb(ColorRGB deleteColorRgb)
        {
            SessionManager.Instance.WebClient.DeleteCosmosItem(deleteColorRgb.ContentId,
                deleteColorRgb.ContentType, FileNameConstants.ColorRgbFileName, OnDeletedRgb);
        }
        
        private void OnDeletedRgb(HTTPRequest request, HTTPResponse response)
        {
            // Raised for any response, including a failed one, before the result is logged.
            OnColorRgbDeleted.Invoke();
            Debug.Log($"ColorMap Cosmos Item deleted with a result of {response?.StatusCode}: " +
                      $"{response?.Message}");
        }

        /// <summary>
        /// Saving does not add the mapping to CustomColorMappings; the outcome arrives only through
        /// OnNewColorMappingAdded.
        /// </summary>
        public void SaveColorMapping(ColorMapping newColorMap)
        {
            string serializedColorMap = JsonConvert.SerializeObject(newColorMap);
            var data = System.Text.Encoding.UTF8.GetBytes(serializedColorMap);
            
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(
                newColorMap.ContentId, newColorMap.ContentType, data, FileNameConstants.ColorMappingFileName, OnSaved);
        }

        private void OnSaved(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsNonNullAndSuccess())
            {
                Debug.Log("New color map saved Successfully");
                OnNewColorMappingAdded?.Invoke(true);
            }
            else
            {
                Debug.LogError("Color map was not saved with error message: " + response.FormatMessage());
                OnNewColorMappingAdded?.Invoke(false);
            }
        }

        public void EditColorMapping(ColorMapping editColorMap)
        {
            string serializedObject = JsonConvert.SerializeObject(editColorMap);
            var data = System.Text.Encoding.UTF8.GetBytes(serializedObject);

            // Recorded locally before the upload is sent, whatever the upload's outcome.
            EditMapSectionMapping.Add(editColorMap);
            SessionManager.Instance.WebClient.AddToCosmos(
                editColorMap.ContentId, FileNameConstants.ColorMappingFileName, data, OnEdited);
        }

        private void OnEdited(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsNonNullAndSuccess())
            {
                OnColorMappingEdited?.Invoke(true);
                Debug.Log("Color map updated Successfully");
                return;
            }

            OnColorMappingEdited?.Invoke(false);
            Debug.LogError("Color map was not able to update with error message: " + response.FormatMessage());
        }

        /// <summary>
        /// Removal happens locally first, then in the cloud. OnDeleted only logs, so a failed cloud
        /// delete leaves the local state already changed. Both Remove calls go by the list's
        /// equality check on ColorMapping.
        /// </summary>
        public void DeleteColorMapping(ColorMapping deleteColorMap)
        {
            Singleton<ColorManager>.Instance.PresetColorMappings.Remove(deleteColorMap);
            CustomColorMappings.Remove(deleteColorMap);
            // The setting section is found by an exact, case-sensitive match of SectionName to
            // DataAttributeName, unlike the case-insensitive lookups in AddToColorMapping.
            var getColorMappingSetting = Singleton<ColorManager>.Instance.ColorMappingLocalSetting
                .FirstOrDefault(item => string.Equals(item.SectionName, deleteColorMap.DataAttributeName));

            if (getColorMappingSetting != null && getColorMappingSetting.ColorSectionLocalUserSetting.ContainsKey(deleteColorMap.ContentId))
            {
                getColorMappingSetting.ColorSectionLocalUserSetting.Remove(deleteColorMap.ContentId);
            }
            // Called whether or not a section matched and whether or not the id was present.
            Singleton<ColorManager>.Instance.AddUpdateColorMappingUserSetting(deleteColorMap.DataAttributeName);

            SessionManager.Instance.WebClient.DeleteCosmosItem(deleteColorMap.ContentId,
                deleteColorMap.ContentType,FileNameConstants.ColorMappingFileName, OnDeleted);
        }

        private void OnDeleted(HTTPRequest req, HTTPResponse res)
        {
            Debug.Log(
                $"ColorMap Cosmos Item deleted with a result of {res?.StatusCode}: {res?.Message}");
        }

        /// <summary>
        /// Searches for all ColorMap items and rebuilds CustomColorMappings from them. A null or
        /// empty list reports false without clearing, so any earlier mappings remain.
        /// </summary>
        public void GotMappedColorFromCloud(Action<bool> onSuccess)
        {
            var queryParameter = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "ColorMap"),
            };

            var filter = new SearchFilterDto(queryParameter);
            
            SessionManager.Instance.WebClient.Search(filter, ((request, response) =>
            {
                if (response.IsNonNullAndSuccess())
                {
                    var getColorMappingResult =
                        JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                    var colorMappingList =
                        JsonConvert.DeserializeObject<List<ColorMappingDto>>(
                            getColorMappingResult.result.ToString());

                    if (colorMappingList != null && colorMappingList.Any())
                    {
                        CustomColorMappings.Clear();
                        
                        foreach (var colorMapping in colorMappingList)
                        {
                            var colorMap = new ColorMapping(colorMapping.ContentId, colorMapping.Name,
                                colorMapping.DataType, colorMapping.DataAttributeName);

                            // A stored value without a Color refers to a library color by
                            // ContentId; one with a Color becomes a picker color that carries that
                            // RGB. For example, a value with ContentId X and a null Color becomes
                            // ColorFromLibrary(X).
                            foreach (var mappedValue in colorMapping.MappedValues)
                            {
                                if (!mappedValue.Value.Color.HasValue)
                                {
                                    colorMap.MappedValues.Add(mappedValue.Key,
                                        new ColorFromLibrary(mappedValue.Value.ContentId));
                                }
                                else
                                {
                                    colorMap.MappedValues.Add(mappedValue.Key, new ColorFromColorPicker(
                                        mappedValue.Value.ContentId, mappedValue.Value.Color.GetValueOrDefault()));
                                }
                            }

                            // Contains uses ColorMapping's equality, so a repeated entry in the
                            // response is skipped only when Equals treats the two as equal.
                            if (!CustomColorMappings.Contains(colorMap))
                            {
                                CustomColorMappings.Add(colorMap);
                            }
                        }

                        // Reached only after a non-empty load, once every mapping has been added.
                        Singleton<ColorManager>.Instance.AddToPresetColorMapping();
                        onSuccess?.Invoke(true);
                    }
                    else
                    {
                        Debug.Log("No Colors available");
                        onSuccess?.Invoke(false);
                    }
                }
                else
                {
                    // Covers both a null response and an unsuccessful one.
                    Debug.LogError("The response for the mapped color is null");
                    onSuccess?.Invoke(false);
                }
            }));
        }
    }
}
