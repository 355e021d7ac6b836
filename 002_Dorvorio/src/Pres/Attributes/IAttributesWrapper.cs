using System;
using System.Collections.Generic;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.Attributes
{
    /// <summary>
    /// A layer's colouring attributes, independent of the map object type they are for.
    /// </summary>
    public interface IAttributesWrapper
    {
        Action OnChanged { get; set; }
        Action<string, string[]> OnValueChanged { get; set; }
        bool HasAttributes { get; }
        int AttributesCount { get; }
        ParamValue ActiveAttribute { get; }
        string ActiveAttributeName { get; }
        string[] ActiveAttributeParams { get; }
        IEnumerable<INamedColor> ActiveColorPalette { get; }
        IEnumerable<INamedColor> ActiveUsedColors { get; }
        Dictionary<string, IEnumerable<INamedColor>> AllAttributes { get; }
        IActiveVisualizableAttribute<TMapObject> GetVisualizableAttribute<TMapObject>() where TMapObject : MapObject;
        void TryActivate(ParamValue attribute);
        void TryActivate(string name, string[] parameters);
        void Refresh();
        MaterialProperties GetMaterialProperties(MapObject mapObject);
        void RefreshUsedColors();
    }
}
