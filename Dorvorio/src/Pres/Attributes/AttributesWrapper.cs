/*
 * Binds one attribute set to one sub-layer and exposes its active attribute to callers that don't
 * know the map-object type. The constructor relays the active attribute's Changed event to
 * OnChanged and then OnValueChanged. It re-collects used colours after every change and whenever
 * map objects are added to or removed from the layer. Used colours are gathered by calling
 * ColorsFrom on each map object of the layer and discarding the results, so the call matters only
 * for what the active attribute keeps from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.Attributes
{
    public class AttributesWrapper<TMapObject> : IAttributesWrapper where TMapObject : MapObject
    {
        public Action OnChanged { get; set; }
        public Action<string, string[]> OnValueChanged { get; set; }

        public bool HasAttributes => AttributesCount > 0;
        /// <summary>
        /// Zero when the set or its array is null, which makes HasAttributes false in those cases.
        /// </summary>
        public int AttributesCount => _attributes?.All?.Length ?? 0;
        public Models.DataSourceLayer.ParamValue ActiveAttribute => new Models.DataSourceLayer.ParamValue(ActiveAttributes.Name, ActiveAttributes.Params);
        public string ActiveAttributeName => ActiveAttributes.Name;
        public string[] ActiveAttributeParams => ActiveAttributes.Params;
        public IEnumerable<INamedColor> ActiveColorPalette => ActiveAttributes.PossibleNamedColors;
        public IEnumerable<INamedColor> ActiveUsedColors => ActiveAttributes.UsedNamedColors;

        /// <summary>
        /// ToDictionary throws if two attributes share a name.
        /// </summary>
        public Dictionary<string, IEnumerable<INamedColor>> AllAttributes => _attributes.All.ToDictionary(a => a.Name, a => a.PossibleNamedColors);

        private readonly IAttributes<TMapObject> _attributes;
        private MapObjectSubLayer _layer;
        private IActiveVisualizableAttribute<TMapObject> ActiveAttributes => _attributes?.Active;

        public AttributesWrapper(IAttributes<TMapObject> attributes, MapObjectSubLayer layer)
        {
            _attributes = attributes;
            attributes.Active.Changed += (n, p) =>
            {
                OnChanged?.Invoke();
                OnValueChanged?.Invoke(n, p);
                RefreshUsedColors();
            };
            _layer = layer;
            RefreshUsedColors();
            layer.OnMapObjectsAdded += _ => RefreshUsedColors();
            layer.OnMapObjectsRemoved += _ => RefreshUsedColors();
        }

        public IActiveVisualizableAttribute<TMapObject1> GetVisualizableAttribute<TMapObject1>() where TMapObject1 : MapObject
        {
            // Returns null when the active attribute does not implement the interface for
            // TMapObject1.
            return ActiveAttributes as IActiveVisualizableAttribute<TMapObject1>;
        }
        public void TryActivate(Models.DataSourceLayer.ParamValue attribute)
        {
            // Does nothing when there are no attributes or the value is empty, leaving the current
            // activation in place.
            if(!HasAttributes || attribute.IsEmpty()) return;
            TryActivate(attribute.Value, attribute.Params);
        }

        public void TryActivate(string name, string[] parameters)
        {
            _attributes?.Activate(name, parameters);
        }
        public void Refresh()
        {
            _attributes.Refresh();
        }

        /// <summary>
        /// Always throws; the message names this wrapper's object type and the type of the object
        /// passed in.
        /// </summary>
        public MaterialProperties GetMaterialProperties(MapObject mapObject) => throw new NotSupportedException($"Cannot get {typeof(TMapObject).GetNiceName()}-attributes for {mapObject.GetType().GetNiceName()}");

        public void RefreshUsedColors()
        {
            ActiveAttributes.TryClearUsedColors();
            if(!ActiveAttributes.UseUsedColors) return;

            foreach(MapObject mapObject in _layer.MapObjects)
            {
                // The cast throws if the layer holds an object that is not a TMapObject.
                ActiveAttributes.ColorsFrom((TMapObject)mapObject, ActiveAttributes.Params);
            }
        }
    }
}
