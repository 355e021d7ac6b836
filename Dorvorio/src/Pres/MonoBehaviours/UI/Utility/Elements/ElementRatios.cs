/*
 * Holds a fixed catalogue of ratio entries grouped by category, plus text lookups keyed on an
 * entry's symbol. TryParseRatioElement turns a symbol string back into one of the catalogue
 * entries, and GetGlossaryDescription returns explanatory text by matching the lower-cased symbol
 * against hard-coded keys. GetGroupDescription is an extension on RatioCategory that returns
 * per-category text. The static initialiser builds the catalogue once, so every parse hands out
 * the same shared instances rather than new ones.
 */
using System;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements
{
    public static class ElementRatios
    {
        /// <summary>
        /// Order matters: parsing returns the first entry whose symbol matches, so an earlier entry
        /// wins over a later one with the same symbol. Two-argument entries wrap one item with
        /// formula None and no second element, while four-argument entries combine two items.
        /// Manganese/Aluminum appears twice, under Sand and under ProvDeposit, so its symbol occurs
        /// twice. The field is readonly, so the array reference can't be replaced, but any caller
        /// can still overwrite its slots.
        /// </summary>
        public static readonly ElementRatio[] PreDefinedRatios = {
            new(PeriodicTable.Silicon, PeriodicTable.Aluminum, RatioCategory.Sand, RatioFormula.Ratio),
            new(PeriodicTable.Zirconium, PeriodicTable.Rubidium, RatioCategory.Sand, RatioFormula.Ratio),
            new(PeriodicTable.Manganese, PeriodicTable.Aluminum, RatioCategory.Sand, RatioFormula.Ratio),
            new(Models.WellLogs.CuttingsXrfLog.SiO2, PeriodicTable.Zirconium, RatioCategory.Sand, RatioFormula.Ratio),
            new(PeriodicTable.Iron, PeriodicTable.Aluminum, RatioCategory.ShaleCarbonate, RatioFormula.Ratio),
            new(PeriodicTable.Potassium, PeriodicTable.Aluminum, RatioCategory.ShaleCarbonate, RatioFormula.Ratio),
            new(PeriodicTable.Calcium, PeriodicTable.Aluminum, RatioCategory.ShaleCarbonate, RatioFormula.Ratio),
            new(PeriodicTable.Magnesium, PeriodicTable.Aluminum, RatioCategory.ShaleCarbonate, RatioFormula.Ratio),
            new(PeriodicTable.Phosphorus, RatioCategory.BiogenicProd),
            new(PeriodicTable.Zinc, RatioCategory.BiogenicProd),
            new(PeriodicTable.Copper, RatioCategory.BiogenicProd),
            new(PeriodicTable.Molybdenum, RatioCategory.BiogenicProd),
            new(PeriodicTable.Vanadium, PeriodicTable.Chromium, RatioCategory.OrganicPres, RatioFormula.Ratio),
            new(PeriodicTable.Uranium, RatioCategory.OrganicPres),
            new(PeriodicTable.Nickel, RatioCategory.OrganicPres),
            new(PeriodicTable.Sulfur, RatioCategory.OrganicPres),
            new(PeriodicTable.Titanium, PeriodicTable.Niobium, RatioCategory.ProvDeposit, RatioFormula.Difference),
            new(PeriodicTable.Manganese, PeriodicTable.Aluminum, RatioCategory.ProvDeposit, RatioFormula.Ratio),
        };

        /// <summary>
        /// Both sides are lower-cased before comparing, so any casing of a catalogue symbol finds
        /// its entry. It returns false with element set to null when nothing matches; a null symbol
        /// throws NullReferenceException at ToLower instead of returning false.
        /// </summary>
        public static bool TryParseRatioElement(string symbol, out ElementRatio element)
        {
            // The input is lower-cased once, outside the lambda, so each comparison only
            // lower-cases the entry's symbol.
            var symbolLower = symbol.ToLower();
            // FirstOrDefault scans in array order and stops at the first hit, so the duplicated
            // Manganese/Aluminum symbol always yields the Sand entry, never the ProvDeposit one.
            element = PreDefinedRatios.FirstOrDefault(e => e.Symbol.ToLower().Equals(symbolLower));
            return element != null;
        }

        /// <summary>
        /// Looks up explanatory text by the entry's lower-cased symbol. Each switch key must
        /// therefore be lower case and equal the symbol the constructor builds, including the
        /// separator from PlotUtility.GetSymbol. Keys cover single elements and ratios alike. An
        /// entry whose symbol has no key throws NotImplementedException rather than returning a
        /// fallback, so a new catalogue entry needs a matching case here before its description is
        /// requested.
        /// </summary>
        public static string GetGlossaryDescription(ElementRatio ratio)
        {
            switch (ratio.Symbol.ToLower())
            {
                // A key with a slash can only match a two-element symbol whose formula separator
                // renders as '/'; an entry built with another formula needs a key using that
                // formula's separator.
                case "sio2/zr": return "A positive correlation between silica and zirkonium is associated with clastic influx, while a negative correlation tend to be associated with biogenic silica";
                case "ba": return "Barium, Ba, can be used as a proxy for marine productivity (McManus et al., 1998), with high productivity marked by high Ba contents. However, in the oil and gas industry, barite is a common component of drilling mud and high Ba contents may indicate contamination by drilling fluid, and thus care must be taken in interpretation.";
                case "ca/al": return "The Ca/Al ratio reflects the amount of carbonate material. In conjunction with very high S values, however, it may indicate anhydrite / gypsum deposits.";
                case "cr": return "High Cr often marks chrome spinel input, found in mafic and ultramafic rocks. It also occurs in chromite and Cr - bearing mica, and is also common in clay minerals and degraded mafic minerals(e.g.Torres-Ruiz et al., 2003).";
                case "cu/al": return "Cu behaves as a micronutrient and is accumulated from planktonic growth in surface waters. High Cu contents suggest high productivity, with a high organic matter flux and reducing conditions allowing Cu fixation in the sediment (Tribovillard et al., 2006).";
                case "fe/al": return "The Fe/Al ratio reflects variation in the dominant clay mineralogy, with high values in mudstones suggesting higher chlorite contents.Fe is also associated with pyrite and other iron sulphides in reducing conditions.";
                case "k/al": return "The K/Al ratio reflects variations in the dominant clay mineralogy. In mudstones, a high ratio indicates a more illitic / micaceous nature whereas a low ratio indicates a more kaolinitic / smectitic nature(Niebuhr, 2005; Wehausen and Brumsack, 1999). High ratios in sandstone reflect a high potassic feldspar content.";
                case "mg/al": return "In carbonates, high Mg suggests the presence of dolomite. High Mg/Al ratios are also associated with clay minerals containing more Mg, such as chlorite; whilst low ratios suggest clay minerals containing little or no Mg, such as kaolinite.In igneous rocks, Mg is present in mafic minerals such as hornblende, augite, pyroxene, olivine and members of the biotite-phlogopite series.";
                case "mn/al": return "Mn is frequently depleted in sediments in dysoxic to anoxic environments. Mn oxyhydroxides undergo reductive dissolution and are remobilised into the liquid phase(Riquier et al., 2006; Arthur and Sageman, 1994). High Mn contents may be found at maximum flooding surfaces which are often well developed hiatus surfaces with reduced sedimentation. Due to the lower sedimentation rates, Mn redox cycling is more efficient and thus leads to elevated Mn contents in the sediment(Mabrouk et al., 2006).";
                case "mo": return "Molybdenum, Mo, is used as a proxy for biogenic productivity, often associated with terrestrial organic matter.";
                case "nb": return "Nb is an incompatible element which is enriched in the melt in the upper part of a magma chamber during fractionation. Together with Zr and Y, it is an important element used in differentiating between volcanic magmas. Nb is resistant to silicate weathering and is considered a reliable marker of sediment provenance.";
                case "ni": return "Nickel, Ni, is used as a marker for organic matter preservation during anoxic depositional conditions. In sedimentary rocks, Ni is often concentrated in coals and in associated with other metal sulphides e.g.pyrite, chalcopyrite and often correlates well with Cu in sulphide - rich rocks.Ratios of e.g.Ni / Co and V/ (V + Ni) are used as indicators of anoxia. Ni substitutes for Fe and Mg and is therefore enriched in ultramafic and mafic rocks.";
                case "p": return "Phosphorus, P, is present in clay, organic matter and in apatite (Ca phosphate), and can often mark production of shell material.";
                case "rb": return "Rubidium, Rb, is present in K-containing minerals (K-feldspar, mica, clay minerals) and in fine - grained siliciclastic rocks. It is associated with relatively fine - grained fractions, including clay minerals and micas(Chen et al., 2006; Dypvik and Harris, 2001).";
                case "s": return "Pyrite (FeS2) is the dominant sulphur carrier in mudrocks. In evaporite deposits, S is also frequently found in anhydrite / gypsum";
                case "si/al": return "The Si/Al ratio reflects the clastic influx (silt vs. clay) which in turn is a reflection of the depositional energy(Riquier et al., 2006).In hemipelagic facies it also provides information about detrital vs.biogenic sedimentation. An increase in Si flux can be associated with stronger winds transporting quartz silts to basinal settings or with higher productivity of siliceous planktonic organisms(e.g.radiolaria)(e.g.Tribovillard et al., 2005).";
                case "th": return "Thorium, Th as a naturally radioactive element, and with K and U it forms part of spectral gamma logs. Th may be used as an indicator of fine - grained clastic material.";
                case "ti/al": return "In sedimentary environments, higher Ti/Al ratios either indicate a different provenance for the terrigenous-detrital material or a more energetic (shallower) depositional environment(Mutterlose et al., 2003).Ti is present in most igneous rocks, for instance in rutile, anatase, ilmenite, augite, titanite (sphene) and brookite.";
                case "u": return "Uranium, U is scavenged from the soluble phase by organic substances like peat, humus, decaying animal and plant remains, and may be precipitated with phosphates, glauconite, clay and iron hydroxides to form sedimentary U deposits.With K and Th it forms part of spectral gamma logs and may be used as an indicator of organic matter preservation in sedimentary deposits.";
                // This text contains embedded newlines, so a label showing it has to allow several
                // lines; the other entries are single paragraphs.
                case "v/cr": return "The V/Cr ratio is a measure of redox conditions in a depositional environment, with higher ratios indicating more O2-poor / dysoxic conditions(Riquier et al., 2005, 2006). \nTypical values lie in the ranges:\noxic < 2 \ndysoxic c. 2 - 4.25 \nanoxic > 4.25";
                case "v": return "Vanadium is soluble as H2VO4- in oxidising environments but adsorbed and co-precipitated with Fe under reducing conditions, but only if the element is present in leachable forms. Any V concentrated into minerals such as ilmenite would be unlikely to be affected by redistribution processes(Middelburg et al., 1988).";
                case "zn": return "Zn behaves as a micronutrient and is removed quantitatively in surface waters by plankton growth.High Zn contents indicate high organic matter flux and reducing conditions allowing Zn fixation in the sediment(Tribovillard et al., 2006).";
                case "zr/rb": return "Changes in the Zr/Rb ratio reflect variation in the proportions of coarser (high Zr) and finer(higher Rb) grained clastic material.Higher Zr/ Rb values indicate coarser material.";
                case "zr": return "Zr is enriched in heavy minerals, especially in zircon. Due to its hardness, durability and chemical inertness, zircon persists in sedimentary deposits and is a common constituent of most sands. It is associated with the relatively coarse - grained fraction of fine - grained siliciclastic sediments(Chen et al., 2006; Calvert et al., 1996; Dypvik and Harris, 2001). Zr is an incompatible element which is enriched in the melt in the upper part of a magma chamber during fractionation.Together with Y and Nb, it is an important element used in differentiating between volcanic magmas. Because it is chemically inert, Zr is resistant to silicate weathering and is considered a reliable marker of sediment provenance.";
                // Reached for any symbol without a key, including catalogue entries. The message
                // uses Name, which ElementRatio maps to Symbol, so it shows the symbol in its
                // original casing.
                default: throw new System.NotImplementedException("Can't find a glossary description for :" + ratio.Name);
            }
        }

        /// <summary>
        /// An extension method, so it can be called as category.GetGroupDescription(). Each enum
        /// member named in the switch returns a string; any other value, such as an unlisted
        /// integer cast to RatioCategory, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetGroupDescription(this RatioCategory category)
        {
            switch (category)
            {
                case RatioCategory.BiogenicProd:
                    return "";

                // NotSet has its own case, so an unassigned category returns text instead of
                // throwing.
                case RatioCategory.NotSet:
                    return "";
                case RatioCategory.Sand:
                    return "";
                case RatioCategory.ShaleCarbonate:
                    return "";
                case RatioCategory.OrganicPres:
                    return "";
                case RatioCategory.ProvDeposit:
                    return "";
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }
        }
    }
}
