/*
 * Colours prospects by their depth to the top of the prospect, using a black-to-white interpolated
 * palette, and builds a single-colour unlit material.
 */
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Attributes
{
    public class CrestTvdMslAttribute : VisualizableAttribute<Prospect, double>
    {
        public CrestTvdMslAttribute() : base("Crest TVD MSL", new CrestTvdMslPalette()) { }

        protected override double ExtractValue(Prospect owner, params string[] parameters) => owner.DepthToTopOfProspect;
        /// <summary>
        /// Single throws unless the palette yields exactly one colour.
        /// </summary>
        protected override Material MakeMaterial(Color[] colors) => MaterialFactory.UnlitHighlightable(colors.Single());
    }
    
    public class CrestTvdMslPalette : InterpolatedColorPalette
    {
        public CrestTvdMslPalette() : base(0, 100, Color.black, Color.white, 10) { }
    }
}
