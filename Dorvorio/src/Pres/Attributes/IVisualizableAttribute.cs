/*
 * Contract, contravariant in its owner type, that derives colors, a material or material
 * properties from an owner plus optional string parameters, and exposes possible and used named
 * colors.
 */
using Dorvorio.Pres.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.Attributes
{
    public interface IVisualizableAttribute<in TOwner>
    {
        string Name { get; }
        string[] Params { get; }
        IEnumerable<INamedColor> PossibleNamedColors { get; }
        IEnumerable<INamedColor> UsedNamedColors { get; }
        bool UseUsedColors { get; }

        /// <summary>
        /// The parameters argument is a params array, so callers may pass none.
        /// </summary>
        Color[] ColorsFrom(TOwner owner, params string[] parameters);
        Material MaterialFrom(TOwner owner, params string[] parameters);
        MaterialType GetMaterialType(Color[] colors);
        MaterialProperties GetMaterialProperties(TOwner owner, params string[] parameters);
        void TryClearUsedColors();
    }
}
