/*
 * Base for attributes that turn one extracted value per owner into a single color through a
 * palette and build a material from it. A subclass supplies ExtractValue and MakeMaterial;
 * ColorFrom runs extraction then palette lookup, and ColorsFrom, MaterialFrom and
 * GetMaterialProperties all go through ColorFrom. Unlike VisualizableAttribute it records no used
 * colors: UsedNamedColors stays an empty list and UseUsedColors is false.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public abstract class HeatMapAttribute<TOwner, TValue> : IVisualizableAttribute<TOwner> {
      public string Name { get; }
      public string[] Params => null;
      public IEnumerable<INamedColor> PossibleNamedColors => _palette.NamedColors();
      public IEnumerable<INamedColor> UsedNamedColors { get; } = new List<INamedColor>();
      public bool UseUsedColors { get; } = false;

      private readonly IPalette<TValue> _palette;
      private readonly MaterialType _materialType;
      private readonly List<INamedColor> _usedColors = new List<INamedColor>();

      protected abstract TValue ExtractValue(TOwner owner, params string[] parameters);
      protected abstract Material MakeMaterial(Color colors);

      protected HeatMapAttribute(string name, IPalette<TValue> palette)
         : this(name, palette, MaterialType.Solid) { }

      protected HeatMapAttribute(string name, IPalette<TValue> palette, MaterialType materialType) {
         Name = name;
         _palette = palette;
         _materialType = materialType;
      }

      public Color ColorFrom(TOwner owner, params string[] parameters) {
         var value = ExtractValue(owner, parameters);
         return ValueToColors(value);
      }

      /// <summary>
      /// Wraps the single color in a one-element array for the array-based interface members.
      /// </summary>
      public Color[] ColorsFrom(TOwner owner, params string[] parameters) {
         return new[] { ColorFrom(owner, parameters) };
      }

      public Material MaterialFrom(TOwner owner, params string[] parameters) {
         var color = ColorFrom(owner, parameters);
         return MakeMaterial(color);
      }

      /// <summary>
      /// Returns Solid whatever the colors, so GetMaterialProperties reports Solid for every owner.
      /// </summary>
      public MaterialType GetMaterialType(Color[] colors) {
         return MaterialType.Solid;
      }

      public MaterialProperties GetMaterialProperties(TOwner owner, params string[] parameters) {
         var colors = ColorsFrom(owner, parameters);
         var materialType = GetMaterialType(colors);
         return new MaterialProperties(colors, materialType);
      }

      /// <summary>
      /// Looks up each palette key and keeps the first color; if an override of
      /// ToColorPaletteEntryKeys returns no keys, the result is default(Color), with all channels
      /// zero.
      /// </summary>
      private Color ValueToColors(TValue value) {
         return ToColorPaletteEntryKeys(value).Select(_palette.ColorFor).FirstOrDefault();
      }

      protected virtual TValue[] ToColorPaletteEntryKeys(TValue value) {
         return new[] { value };
      }

      public void TryClearUsedColors() {
         if (UseUsedColors) {
            _usedColors.Clear();
         }
      }
   }
}
