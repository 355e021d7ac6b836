/*
 * Works out which attribute drives a map sub-layer's colouring and turns each map object's value
 * for it into material colours. The constructor reads the filter attributes for the layer's data
 * type, either at once or when FilterManager later announces them. It keeps the names that
 * ColorManager maps to a colour section, restores or picks the active attribute in the layer
 * settings, and asks ContentManager for the objects' colour values. ChangeActiveAttribute switches
 * the attribute. GetMaterialProperties resolves an object's value through ColorManager into a
 * solid colour, or into stripes for combined hydrocarbon types, with gray as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Filters;
using UnityEngine;
using RGB = Dorvorio.Shared.Models.Internal.Colors.RGB;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class ColorableAttribute
    {
        private List<string> _attributeNames;
        /// <summary>
        /// Starts as a single empty string, which HasPresetColor ignores, so HasAttributes reads
        /// false until attributes are loaded.
        /// </summary>
        public string[] AttributeWithPresetColor;
        private readonly MapObjectSubLayer _subLayer;
        public bool HasAttributes => HasPresetColor();

        public ParamValue ActiveAttribute { get; private set; }

        public ColorableAttribute(MapObjectSubLayer dataLayer)
        {
            // For None or Unknown data the object stays bare: _subLayer and
            // AttributeWithPresetColor stay null, and HasAttributes returns false.
            if (dataLayer.DataType is DataType.None or DataType.Unknown) return;
            _subLayer = dataLayer;
            AttributeWithPresetColor = new[] { string.Empty };

            _attributeNames = new List<string>();
            var list = FilterManager.Instance.AdvancedFilterAttributes;
            if (list.Count == 0)
            {
                // The attributes are not loaded yet, so they are handled when FilterManager raises
                // the event.
                FilterManager.Instance.OnAvailableFilterAttribute += GetFilterAttribute;
                return;
            }

            GetFilterAttribute(list);
        }

        private void GetFilterAttribute(List<FilterAttributes> obj)
        {
            if (obj.Count == 0) return;
            // Gives up unless some attribute group (ignoring None groups) matches the layer's data
            // type string. An early return here keeps the event subscription, so a later
            // announcement is tried again.
            if (!obj.Where(x => x.FilterDataType != DataType.None.ToString()).Select(y => y.FilterDataType)
                    .Contains(_subLayer.DataType.ToString()))
                return;
            var filterAttributes = obj.Where(x => x.FilterDataType == _subLayer.DataType.ToString())
                .SelectMany(x => x.Attributes).ToList();
            if (filterAttributes.Count == 0) return;
            _attributeNames = filterAttributes.Select(x => x.Name).ToList();
            // Adds a "<layer name> theme" entry, for example "Wells theme"; like every name, it
            // becomes a preset only if ColorManager maps it to a colour section.
            _attributeNames.Add(_subLayer.Name + " theme");
            AttributeWithPresetColor = GetPresetColorAttributes().ToArray();
            SetActiveAttribute();
            // Values are requested whenever the object collection changes, only when some
            // attribute has preset colours, and at once for the objects the layer already holds
            // (a layer is built after its objects are loaded).
            if (AttributeWithPresetColor.Length != 0)
            {
                _subLayer.OnMapObjectCollectionChanged += SetPresetColorValues;
                if (_subLayer.MapObjects.Any()) SetPresetColorValues();
            }
            // The subscription is removed only after this full pass, so at most one successful
            // load runs per instance.
            FilterManager.Instance.OnAvailableFilterAttribute -= GetFilterAttribute;
        }

        private bool HasPresetColor()
        {
            if (AttributeWithPresetColor == null) return false;
            if (AttributeWithPresetColor.Length != 0)
            {
                return AttributeWithPresetColor.Any(presetColorAttribute => presetColorAttribute != string.Empty);
            }

            return false;
        }

        private void SetPresetColorValues()
        {
            // The theme entry is left out of the request for per-object values.
            var temp = AttributeWithPresetColor.Where(x => x != _subLayer.Name + " theme").ToArray();
            AppManagers.Singleton<ContentManager>.Instance.GetColorAttributeValues(_subLayer, temp);
        }

        private void SetActiveAttribute()
        {
            // If the stored attribute is still among the presets it is kept. An empty stored
            // value, or one no longer offered, is replaced by the first preset and written back to
            // the settings. With no presets, nothing is set.
            List<string> temp = AttributeWithPresetColor.ToList();
            // A stored attribute no longer available falls back to the first preset, if there is
            // one.
            if (!string.IsNullOrEmpty(_subLayer.Settings.ActiveColorAttribute.Value))
            {
                if (!temp.Contains(_subLayer.Settings.ActiveColorAttribute.Value))
                {
                    if (AttributeWithPresetColor.Length == 0) return;
                    ActiveAttribute = new ParamValue(AttributeWithPresetColor[0]);
                    _subLayer.Settings.ActiveColorAttribute = ActiveAttribute;
                }
                else ActiveAttribute = _subLayer.Settings.ActiveColorAttribute;
            }
            else if (AttributeWithPresetColor.Length != 0)
            {
                ActiveAttribute = new ParamValue(AttributeWithPresetColor[0]);
                _subLayer.Settings.ActiveColorAttribute = ActiveAttribute;
            }

            AttributeWithPresetColor = temp.ToArray();
        }

        private List<string> GetPresetColorAttributes()
        {
            // Keeps names whose ColorManager attribute name is a known colour section. Distinct
            // removes duplicates, such as a filter attribute that appears in two groups.
            return _attributeNames
                .Where(item => AppManagers.Singleton<ColorManager>.Instance.ColorSections
                    .Contains(AppManagers.Singleton<ColorManager>.Instance.ColorAttributeName(item))).Distinct()
                .ToList();
        }

        public void ChangeActiveAttribute(string activeAttribute, string parameterValue = null)
        {
            // The same attribute with no parameter is a no-op. A parameter, as used with
            // Licensees, always forces an update.
            if (ActiveAttribute.Value == activeAttribute && parameterValue == null) return;
            // "Theme" becomes "<layer name> theme", matching the entry added at 250. Other
            // attributes carry the parameter. The settings always store the raw name with the
            // parameter.
            ActiveAttribute = activeAttribute == "Theme"
                ? new ParamValue(_subLayer.Name + " " + activeAttribute.ToLower())
                : new ParamValue(activeAttribute, new[] { parameterValue });
            _subLayer.Settings.ActiveColorAttribute = new ParamValue(activeAttribute, new[] { parameterValue });
        }

        public MaterialProperties GetMaterialProperties(MapObject mapObject)
        {
            // Two slots, one per stripe; both stay gray when the value has no colour.
            Color[] colors = { Color.gray, Color.gray };


            if (mapObject.ColorableAttributeDict == null || mapObject.ColorableAttributeDict.Count == 0)
            {
                Debug.LogError("Attribute value missing for mapObject");
                return new MaterialProperties(new[] { Color.gray, Color.gray }, MaterialType.Solid);
            }

            // The key test ignores case; an object without the active attribute gets the empty
            // value, which normally finds no colour.
            string paramValue = mapObject.ColorableAttributeDict.Keys.Contains(ActiveAttribute.Value,
                StringComparer.OrdinalIgnoreCase)
                ? GetAttributeValue(mapObject.ColorableAttributeDict[ActiveAttribute.Value])
                : "";

            string colorSectionName =
                AppManagers.Singleton<ColorManager>.Instance.ColorAttributeName(ActiveAttribute.Value);

            Dictionary<string, RGB> colorDictionary =
                AppManagers.Singleton<ColorManager>.Instance.CombinedColor(colorSectionName);
            if (colorDictionary.Any() && colorDictionary.Keys.Contains(paramValue, StringComparer.OrdinalIgnoreCase))
            {
                // The dictionary is read with the lowercased value, so its keys are expected in
                // lower case.
                var color = colorDictionary[paramValue.ToLower()];
                colors = new[] { color.ToUnityColor(), color.ToUnityColor() };
            }

            var materialType = new MaterialProperties(colors, MaterialType.Solid);

            // Stripes apply only to the hydrocarbon section, and only to combined values. For
            // example, "oil/gas" becomes "OIL/GAS", is split into components, and each component
            // fills one colour slot.
            if (AppManagers.Singleton<ColorManager>.Instance.ColorAttributeName(ActiveAttribute.Value) !=
                "Hydrocarbon type") return materialType;
            var hcType = paramValue.ToUpper();
            if (!hcType.Contains("/") && !hcType.Contains("AND")) return materialType;
            string[] stripColors = MaterialFactory.HcTypeToComponents(hcType);
            for (int i = 0; i < stripColors.Length; i++)
            {
                colors[i] = AppManagers.Singleton<ColorManager>.Instance.GetColor(colorSectionName, stripColors[i].ToLower())
                    .ToUnityColor();
            }

            materialType = new MaterialProperties(colors, MaterialType.Stripes);
            return materialType;
        }

        /// <summary>
        /// List values are reduced to one string. For Licensees, the value is the first parameter
        /// if the list holds it in any case, else empty. For Hc Type(s), it is the first entry. Any
        /// other list gives empty. Other values use ToString.
        /// </summary>
        private string GetAttributeValue(object mapObjectAttributeVal)
        {
            string value = "";
            if (mapObjectAttributeVal is List<string> temp)
            {
                switch (ActiveAttribute.Value)
                {
                    case "Licensees":
                        value = temp.Contains(ActiveAttribute.Params.First(), StringComparer.OrdinalIgnoreCase)
                            ? ActiveAttribute.Params.First()
                            : "";
                        break;
                    case "Hc Type" or "Hc Types":
                        value = temp.Count == 0 ? "" : temp.First();
                        break;
                }
            }
            else value = mapObjectAttributeVal.ToString();

            return value;
        }
    }
}
