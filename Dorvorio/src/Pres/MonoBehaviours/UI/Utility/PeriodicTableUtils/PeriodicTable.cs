/*
 * Holds one fixed TraceElement per chemical element, plus Balance, as static fields. They are
 * built once, when the class is first used, and each colour is parsed from a six-digit hex string
 * by Hex. The same instances are collected in _all in atomic number order, so a lookup by index
 * and a lookup by field give the same object. The three lookup methods map a Category or Block to
 * a display name or colour through switches. Each switch has a default branch that catches
 * Unknown, None and any other value, so none of them throws for an unlisted enum value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    /// <summary>
    /// The 118 elements with group (0 for the f-block rows), period, category, block and CPK colour,
    /// plus Balance, the undetermined rest of an XRF analysis, which has number 0 and no table slot.
    /// </summary>
    public static class PeriodicTable
    {
        /// <summary>
        /// Arguments run number, symbol, name, group, period, category, block, colour. Hydrogen
        /// sits in group 1 but is a Nonmetal, so group and category are independent: colouring by
        /// category and placing by group can disagree within one column.
        /// </summary>
        public static readonly TraceElement Hydrogen = new(1, "H", "Hydrogen", 1, 1, Category.Nonmetal, Block.S, Hex("FFFFFF"));
        /// <summary>
        /// Helium is group 18 in period 1, leaving groups 2 to 17 empty in that row. In an
        /// 18-column grid it lands at the right edge, not next to Hydrogen.
        /// </summary>
        public static readonly TraceElement Helium = new(2, "He", "Helium", 18, 1, Category.NobleGas, Block.S, Hex("D9FFFF"));
        /// <summary>
        /// Each new period starts again at group 1. The period value is the row, 1 to 7 for real
        /// elements.
        /// </summary>
        public static readonly TraceElement Lithium = new(3, "Li", "Lithium", 1, 2, Category.AlkaliMetal, Block.S, Hex("CC80FF"));
        public static readonly TraceElement Beryllium = new(4, "Be", "Beryllium", 2, 2, Category.AlkalineEarthMetal, Block.S, Hex("C2FF00"));
        /// <summary>
        /// In periods 2 and 3 the group jumps from 2 to 13, because D block entries only start in
        /// period 4, so columns 3 to 12 stay empty in these rows.
        /// </summary>
        public static readonly TraceElement Boron = new(5, "B", "Boron", 13, 2, Category.Metalloid, Block.P, Hex("FFB5B5"));
        public static readonly TraceElement Carbon = new(6, "C", "Carbon", 14, 2, Category.Nonmetal, Block.P, Hex("909090"));
        public static readonly TraceElement Nitrogen = new(7, "N", "Nitrogen", 15, 2, Category.Nonmetal, Block.P, Hex("3050F8"));
        public static readonly TraceElement Oxygen = new(8, "O", "Oxygen", 16, 2, Category.Nonmetal, Block.P, Hex("FF0D0D"));
        public static readonly TraceElement Fluorine = new(9, "F", "Fluorine", 17, 2, Category.Halogen, Block.P, Hex("90E050"));
        /// <summary>
        /// Noble gases from Helium to Radon all sit at group 18; Oganesson takes the same column
        /// but carries Category.Unknown.
        /// </summary>
        public static readonly TraceElement Neon = new(10, "Ne", "Neon", 18, 2, Category.NobleGas, Block.P, Hex("B3E3F5"));
        public static readonly TraceElement Sodium = new(11, "Na", "Sodium", 1, 3, Category.AlkaliMetal, Block.S, Hex("AB5CF2"));
        public static readonly TraceElement Magnesium = new(12, "Mg", "Magnesium", 2, 3, Category.AlkalineEarthMetal, Block.S, Hex("8AFF00"));
        /// <summary>
        /// Aluminum and the other BasicMetal entries get the name Basic metal and the colour CCCCCC
        /// from the category lookups, whatever their own CPK colour is.
        /// </summary>
        public static readonly TraceElement Aluminum = new(13, "Al", "Aluminum", 13, 3, Category.BasicMetal, Block.P, Hex("BFA6A6"));
        public static readonly TraceElement Silicon = new(14, "Si", "Silicon", 14, 3, Category.Metalloid, Block.P, Hex("F0C8A0"));
        public static readonly TraceElement Phosphorus = new(15, "P", "Phosphorus", 15, 3, Category.Nonmetal, Block.P, Hex("FF8000"));
        public static readonly TraceElement Sulfur = new(16, "S", "Sulfur", 16, 3, Category.Nonmetal, Block.P, Hex("FFFF30"));
        public static readonly TraceElement Chlorine = new(17, "Cl", "Chlorine", 17, 3, Category.Halogen, Block.P, Hex("1FF01F"));
        public static readonly TraceElement Argon = new(18, "Ar", "Argon", 18, 3, Category.NobleGas, Block.P, Hex("80D1E3"));
        public static readonly TraceElement Potassium = new(19, "K", "Potassium", 1, 4, Category.AlkaliMetal, Block.S, Hex("8F40D4"));
        public static readonly TraceElement Calcium = new(20, "Ca", "Calcium", 2, 4, Category.AlkalineEarthMetal, Block.S, Hex("3DFF00"));
        /// <summary>
        /// Scandium is the first D block entry; from period 4 on, no column between groups 1 and 18
        /// is left empty.
        /// </summary>
        public static readonly TraceElement Scandium = new(21, "Sc", "Scandium", 3, 4, Category.TransitionMetal, Block.D, Hex("E6E6E6"));
        public static readonly TraceElement Titanium = new(22, "Ti", "Titanium", 4, 4, Category.TransitionMetal, Block.D, Hex("BFC2C7"));
        public static readonly TraceElement Vanadium = new(23, "V", "Vanadium", 5, 4, Category.TransitionMetal, Block.D, Hex("A6A6AB"));
        public static readonly TraceElement Chromium = new(24, "Cr", "Chromium", 6, 4, Category.TransitionMetal, Block.D, Hex("8A99C7"));
        public static readonly TraceElement Manganese = new(25, "Mn", "Manganese", 7, 4, Category.TransitionMetal, Block.D, Hex("9C7AC7"));
        public static readonly TraceElement Iron = new(26, "Fe", "Iron", 8, 4, Category.TransitionMetal, Block.D, Hex("E06633"));
        public static readonly TraceElement Cobalt = new(27, "Co", "Cobalt", 9, 4, Category.TransitionMetal, Block.D, Hex("F090A0"));
        public static readonly TraceElement Nickel = new(28, "Ni", "Nickel", 10, 4, Category.TransitionMetal, Block.D, Hex("50D050"));
        public static readonly TraceElement Copper = new(29, "Cu", "Copper", 11, 4, Category.TransitionMetal, Block.D, Hex("C88033"));
        public static readonly TraceElement Zinc = new(30, "Zn", "Zinc", 12, 4, Category.TransitionMetal, Block.D, Hex("7D80B0"));
        public static readonly TraceElement Gallium = new(31, "Ga", "Gallium", 13, 4, Category.BasicMetal, Block.P, Hex("C28F8F"));
        public static readonly TraceElement Germanium = new(32, "Ge", "Germanium", 14, 4, Category.Metalloid, Block.P, Hex("668F8F"));
        public static readonly TraceElement Arsenic = new(33, "As", "Arsenic", 15, 4, Category.Metalloid, Block.P, Hex("BD80E3"));
        public static readonly TraceElement Selenium = new(34, "Se", "Selenium", 16, 4, Category.Nonmetal, Block.P, Hex("FFA100"));
        public static readonly TraceElement Bromine = new(35, "Br", "Bromine", 17, 4, Category.Halogen, Block.P, Hex("A62929"));
        public static readonly TraceElement Krypton = new(36, "Kr", "Krypton", 18, 4, Category.NobleGas, Block.P, Hex("5CB8D1"));
        public static readonly TraceElement Rubidium = new(37, "Rb", "Rubidium", 1, 5, Category.AlkaliMetal, Block.S, Hex("702EB0"));
        public static readonly TraceElement Strontium = new(38, "Sr", "Strontium", 2, 5, Category.AlkalineEarthMetal, Block.S, Hex("00FF00"));
        public static readonly TraceElement Yttrium = new(39, "Y", "Yttrium", 3, 5, Category.TransitionMetal, Block.D, Hex("94FFFF"));
        public static readonly TraceElement Zirconium = new(40, "Zr", "Zirconium", 4, 5, Category.TransitionMetal, Block.D, Hex("94E0E0"));
        public static readonly TraceElement Niobium = new(41, "Nb", "Niobium", 5, 5, Category.TransitionMetal, Block.D, Hex("73C2C9"));
        public static readonly TraceElement Molybdenum = new(42, "Mo", "Molybdenum", 6, 5, Category.TransitionMetal, Block.D, Hex("54B5B5"));
        public static readonly TraceElement Technetium = new(43, "Tc", "Technetium", 7, 5, Category.TransitionMetal, Block.D, Hex("3B9E9E"));
        public static readonly TraceElement Ruthenium = new(44, "Ru", "Ruthenium", 8, 5, Category.TransitionMetal, Block.D, Hex("248F8F"));
        public static readonly TraceElement Rhodium = new(45, "Rh", "Rhodium", 9, 5, Category.TransitionMetal, Block.D, Hex("0A7D8C"));
        public static readonly TraceElement Palladium = new(46, "Pd", "Palladium", 10, 5, Category.TransitionMetal, Block.D, Hex("006985"));
        public static readonly TraceElement Silver = new(47, "Ag", "Silver", 11, 5, Category.TransitionMetal, Block.D, Hex("C0C0C0"));
        public static readonly TraceElement Cadmium = new(48, "Cd", "Cadmium", 12, 5, Category.TransitionMetal, Block.D, Hex("FFD98F"));
        public static readonly TraceElement Indium = new(49, "In", "Indium", 13, 5, Category.BasicMetal, Block.P, Hex("A67573"));
        public static readonly TraceElement Tin = new(50, "Sn", "Tin", 14, 5, Category.BasicMetal, Block.P, Hex("668080"));
        public static readonly TraceElement Antimony = new(51, "Sb", "Antimony", 15, 5, Category.Metalloid, Block.P, Hex("9E63B5"));
        public static readonly TraceElement Tellurium = new(52, "Te", "Tellurium", 16, 5, Category.Metalloid, Block.P, Hex("D47A00"));
        public static readonly TraceElement Iodine = new(53, "I", "Iodine", 17, 5, Category.Halogen, Block.P, Hex("940094"));
        public static readonly TraceElement Xenon = new(54, "Xe", "Xenon", 18, 5, Category.NobleGas, Block.P, Hex("429EB0"));
        /// <summary>
        /// Period 6 is the first row split by the f-block: after Barium (56) comes Lanthanum in
        /// group 3, then fourteen group-0 entries, then Hafnium in group 4.
        /// </summary>
        public static readonly TraceElement Cesium = new(55, "Cs", "Cesium", 1, 6, Category.AlkaliMetal, Block.S, Hex("57178F"));
        public static readonly TraceElement Barium = new(56, "Ba", "Barium", 2, 6, Category.AlkalineEarthMetal, Block.S, Hex("00C900"));
        /// <summary>
        /// Lanthanum keeps group 3, so it fills the group 3 cell of period 6, yet it is a
        /// Lanthanide in block F. Code that selects the f-block by Block.F or Category.Lanthanide
        /// will include it, while code that selects by group 0 will not.
        /// </summary>
        public static readonly TraceElement Lanthanum = new(57, "La", "Lanthanum", 3, 6, Category.Lanthanide, Block.F, Hex("70D4FF"));
        /// <summary>
        /// From Cerium (58) to Lutetium (71) the group is 0. These fourteen elements have no
        /// column, so a layout must place them in a separate row, in number order, rather than by
        /// group. They all still carry period 6.
        /// </summary>
        public static readonly TraceElement Cerium = new(58, "Ce", "Cerium", 0, 6, Category.Lanthanide, Block.F, Hex("FFFFC7"));
        public static readonly TraceElement Praseodymium = new(59, "Pr", "Praseodymium", 0, 6, Category.Lanthanide, Block.F, Hex("D9FFC7"));
        public static readonly TraceElement Neodymium = new(60, "Nd", "Neodymium", 0, 6, Category.Lanthanide, Block.F, Hex("C7FFC7"));
        public static readonly TraceElement Promethium = new(61, "Pm", "Promethium", 0, 6, Category.Lanthanide, Block.F, Hex("A3FFC7"));
        public static readonly TraceElement Samarium = new(62, "Sm", "Samarium", 0, 6, Category.Lanthanide, Block.F, Hex("8FFFC7"));
        public static readonly TraceElement Europium = new(63, "Eu", "Europium", 0, 6, Category.Lanthanide, Block.F, Hex("61FFC7"));
        public static readonly TraceElement Gadolinium = new(64, "Gd", "Gadolinium", 0, 6, Category.Lanthanide, Block.F, Hex("45FFC7"));
        public static readonly TraceElement Terbium = new(65, "Tb", "Terbium", 0, 6, Category.Lanthanide, Block.F, Hex("30FFC7"));
        public static readonly TraceElement Dysprosium = new(66, "Dy", "Dysprosium", 0, 6, Category.Lanthanide, Block.F, Hex("1FFFC7"));
        public static readonly TraceElement Holmium = new(67, "Ho", "Holmium", 0, 6, Category.Lanthanide, Block.F, Hex("00FF9C"));
        public static readonly TraceElement Erbium = new(68, "Er", "Erbium", 0, 6, Category.Lanthanide, Block.F, Hex("00E675"));
        public static readonly TraceElement Thulium = new(69, "Tm", "Thulium", 0, 6, Category.Lanthanide, Block.F, Hex("00D452"));
        public static readonly TraceElement Ytterbium = new(70, "Yb", "Ytterbium", 0, 6, Category.Lanthanide, Block.F, Hex("00BF38"));
        public static readonly TraceElement Lutetium = new(71, "Lu", "Lutetium", 0, 6, Category.Lanthanide, Block.F, Hex("00AB24"));
        /// <summary>
        /// Hafnium resumes the main grid at group 4 in period 6, straight after the f-block run.
        /// </summary>
        public static readonly TraceElement Hafnium = new(72, "Hf", "Hafnium", 4, 6, Category.TransitionMetal, Block.D, Hex("4DC2FF"));
        public static readonly TraceElement Tantalum = new(73, "Ta", "Tantalum", 5, 6, Category.TransitionMetal, Block.D, Hex("4DA6FF"));
        public static readonly TraceElement Tungsten = new(74, "W", "Tungsten", 6, 6, Category.TransitionMetal, Block.D, Hex("2194D6"));
        public static readonly TraceElement Rhenium = new(75, "Re", "Rhenium", 7, 6, Category.TransitionMetal, Block.D, Hex("267DAB"));
        public static readonly TraceElement Osmium = new(76, "Os", "Osmium", 8, 6, Category.TransitionMetal, Block.D, Hex("266696"));
        public static readonly TraceElement Iridium = new(77, "Ir", "Iridium", 9, 6, Category.TransitionMetal, Block.D, Hex("175487"));
        public static readonly TraceElement Platinum = new(78, "Pt", "Platinum", 10, 6, Category.TransitionMetal, Block.D, Hex("D0D0E0"));
        public static readonly TraceElement Gold = new(79, "Au", "Gold", 11, 6, Category.TransitionMetal, Block.D, Hex("FFD123"));
        public static readonly TraceElement Mercury = new(80, "Hg", "Mercury", 12, 6, Category.TransitionMetal, Block.D, Hex("B8B8D0"));
        public static readonly TraceElement Thallium = new(81, "Tl", "Thallium", 13, 6, Category.BasicMetal, Block.P, Hex("A6544D"));
        public static readonly TraceElement Lead = new(82, "Pb", "Lead", 14, 6, Category.BasicMetal, Block.P, Hex("575961"));
        public static readonly TraceElement Bismuth = new(83, "Bi", "Bismuth", 15, 6, Category.BasicMetal, Block.P, Hex("9E4FB5"));
        public static readonly TraceElement Polonium = new(84, "Po", "Polonium", 16, 6, Category.BasicMetal, Block.P, Hex("AB5C00"));
        public static readonly TraceElement Astatine = new(85, "At", "Astatine", 17, 6, Category.Halogen, Block.P, Hex("754F45"));
        public static readonly TraceElement Radon = new(86, "Rn", "Radon", 18, 6, Category.NobleGas, Block.P, Hex("428296"));
        /// <summary>
        /// Period 7 repeats the layout of period 6: groups 1 and 2, Actinium in group 3, fourteen
        /// group-0 actinides, then groups 4 to 18 from Rutherfordium on.
        /// </summary>
        public static readonly TraceElement Francium = new(87, "Fr", "Francium", 1, 7, Category.AlkaliMetal, Block.S, Hex("420066"));
        public static readonly TraceElement Radium = new(88, "Ra", "Radium", 2, 7, Category.AlkalineEarthMetal, Block.S, Hex("007D00"));
        /// <summary>
        /// Actinium mirrors Lanthanum: group 3, period 7, Actinide, block F.
        /// </summary>
        public static readonly TraceElement Actinium = new(89, "Ac", "Actinium", 3, 7, Category.Actinide, Block.F, Hex("70ABFA"));
        /// <summary>
        /// Thorium (90) to Lawrencium (103) take group 0 and period 7, forming the second separate
        /// row.
        /// </summary>
        public static readonly TraceElement Thorium = new(90, "Th", "Thorium", 0, 7, Category.Actinide, Block.F, Hex("00BAFF"));
        public static readonly TraceElement Protactinium = new(91, "Pa", "Protactinium", 0, 7, Category.Actinide, Block.F, Hex("00A1FF"));
        public static readonly TraceElement Uranium = new(92, "U", "Uranium", 0, 7, Category.Actinide, Block.F, Hex("008FFF"));
        public static readonly TraceElement Neptunium = new(93, "Np", "Neptunium", 0, 7, Category.Actinide, Block.F, Hex("0080FF"));
        public static readonly TraceElement Plutonium = new(94, "Pu", "Plutonium", 0, 7, Category.Actinide, Block.F, Hex("006BFF"));
        public static readonly TraceElement Americium = new(95, "Am", "Americium", 0, 7, Category.Actinide, Block.F, Hex("545CF2"));
        public static readonly TraceElement Curium = new(96, "Cm", "Curium", 0, 7, Category.Actinide, Block.F, Hex("785CE3"));
        public static readonly TraceElement Berkelium = new(97, "Bk", "Berkelium", 0, 7, Category.Actinide, Block.F, Hex("8A4FE3"));
        public static readonly TraceElement Californium = new(98, "Cf", "Californium", 0, 7, Category.Actinide, Block.F, Hex("A136D4"));
        public static readonly TraceElement Einsteinium = new(99, "Es", "Einsteinium", 0, 7, Category.Actinide, Block.F, Hex("B31FD4"));
        public static readonly TraceElement Fermium = new(100, "Fm", "Fermium", 0, 7, Category.Actinide, Block.F, Hex("B31FBA"));
        public static readonly TraceElement Mendelevium = new(101, "Md", "Mendelevium", 0, 7, Category.Actinide, Block.F, Hex("B30DA6"));
        public static readonly TraceElement Nobelium = new(102, "No", "Nobelium", 0, 7, Category.Actinide, Block.F, Hex("BD0D87"));
        public static readonly TraceElement Lawrencium = new(103, "Lr", "Lawrencium", 0, 7, Category.Actinide, Block.F, Hex("C70066"));
        /// <summary>
        /// Rutherfordium returns to group 4 in period 7, the same pattern as Hafnium one row up.
        /// </summary>
        public static readonly TraceElement Rutherfordium = new(104, "Rf", "Rutherfordium", 4, 7, Category.TransitionMetal, Block.D, Hex("CC0059"));
        public static readonly TraceElement Dubnium = new(105, "Db", "Dubnium", 5, 7, Category.TransitionMetal, Block.D, Hex("D1004F"));
        public static readonly TraceElement Seaborgium = new(106, "Sg", "Seaborgium", 6, 7, Category.TransitionMetal, Block.D, Hex("D90045"));
        public static readonly TraceElement Bohrium = new(107, "Bh", "Bohrium", 7, 7, Category.TransitionMetal, Block.D, Hex("E00038"));
        public static readonly TraceElement Hassium = new(108, "Hs", "Hassium", 8, 7, Category.TransitionMetal, Block.D, Hex("E6002E"));
        /// <summary>
        /// From here to Oganesson most entries use Category.Unknown, which GetCategoryName reports
        /// as Unknown and GetCategoryColor shows in its default colour. All ten entries from 109 to
        /// 118 share one CPK colour string, so their element colours cannot tell them apart.
        /// </summary>
        public static readonly TraceElement Meitnerium = new(109, "Mt", "Meitnerium", 9, 7, Category.Unknown, Block.D, Hex("EB0026"));
        public static readonly TraceElement Darmstadtium = new(110, "Ds", "Darmstadtium", 10, 7, Category.Unknown, Block.D, Hex("EB0026"));
        public static readonly TraceElement Roentgenium = new(111, "Rg", "Roentgenium", 11, 7, Category.Unknown, Block.D, Hex("EB0026"));
        public static readonly TraceElement Copernicium = new(112, "Cn", "Copernicium", 12, 7, Category.TransitionMetal, Block.D, Hex("EB0026"));
        /// <summary>
        /// Nihonium switches to Block.P, so block colouring still separates 113 to 118 from the D
        /// block entries 109 to 112.
        /// </summary>
        public static readonly TraceElement Nihonium = new(113, "Nh", "Nihonium", 13, 7, Category.Unknown, Block.P, Hex("EB0026"));
        public static readonly TraceElement Flerovium = new(114, "Fl", "Flerovium", 14, 7, Category.Unknown, Block.P, Hex("EB0026"));
        public static readonly TraceElement Moscovium = new(115, "Mc", "Moscovium", 15, 7, Category.Unknown, Block.P, Hex("EB0026"));
        public static readonly TraceElement Livermorium = new(116, "Lv", "Livermorium", 16, 7, Category.Unknown, Block.P, Hex("EB0026"));
        public static readonly TraceElement Tennessine = new(117, "Ts", "Tennessine", 17, 7, Category.Unknown, Block.P, Hex("EB0026"));
        public static readonly TraceElement Oganesson = new(118, "Og", "Oganesson", 18, 7, Category.Unknown, Block.P, Hex("EB0026"));
        /// <summary>
        /// Balance has group 0 like the f-block entries, but period 0 and Block.None. Code placing
        /// items by group must therefore also check period or block to keep it out of the f-block
        /// rows. Its colour is Unity's Color.grey rather than a parsed hex string, the same value
        /// GetBlockColor returns for Block.None.
        /// </summary>
        public static readonly TraceElement Balance = new(0, "Bal", "Balance", 0, 0, Category.Unknown, Block.None, Color.grey);

        /// <summary>
        /// Static field initialisers run in textual order, so this array must stay below the
        /// element fields; moved above them, it would capture their default, unset values. Index n
        /// - 1 holds element n for 1 to 118, so _all[25] is Iron (26), and index 118 is Balance.
        /// All() hands out this same array, not a copy, so a caller writing into it changes the
        /// table for every later caller.
        /// </summary>
        private static readonly TraceElement[] _all =
        {
            Hydrogen, Helium, Lithium, Beryllium, Boron, Carbon, Nitrogen, Oxygen, Fluorine, Neon, Sodium, Magnesium, Aluminum, Silicon, Phosphorus, Sulfur, Chlorine, Argon, Potassium, Calcium, Scandium, Titanium, Vanadium, Chromium, Manganese, Iron, Cobalt, Nickel, Copper, Zinc, Gallium, Germanium, Arsenic, Selenium, Bromine, Krypton, Rubidium, Strontium, Yttrium, Zirconium, Niobium, Molybdenum, Technetium, Ruthenium, Rhodium, Palladium, Silver, Cadmium, Indium, Tin, Antimony, Tellurium, Iodine, Xenon, Cesium, Barium, Lanthanum, Cerium, Praseodymium, Neodymium, Promethium, Samarium, Europium, Gadolinium, Terbium, Dysprosium, Holmium, Erbium, Thulium, Ytterbium, Lutetium, Hafnium, Tantalum, Tungsten, Rhenium, Osmium, Iridium, Platinum, Gold, Mercury, Thallium, Lead, Bismuth, Polonium, Astatine, Radon, Francium, Radium, Actinium, Thorium, Protactinium, Uranium, Neptunium, Plutonium, Americium, Curium, Berkelium, Californium, Einsteinium, Fermium, Mendelevium, Nobelium, Lawrencium, Rutherfordium, Dubnium, Seaborgium, Bohrium, Hassium, Meitnerium, Darmstadtium, Roentgenium, Copernicium, Nihonium, Flerovium, Moscovium, Livermorium, Tennessine, Oganesson, Balance
        };

        /// <summary>
        /// Every element in atomic number order, Balance last.
        /// </summary>
        public static TraceElement[] All() => _all;

        /// <summary>
        /// Returns a display name per category. Category.Unknown, and any value without a case,
        /// such as one cast from an out-of-range int, falls to the default and reads Unknown.
        /// </summary>
        public static string GetCategoryName(Category category)
        {
            switch (category)
            {
                case Category.AlkaliMetal: return "Alkali metal";
                case Category.AlkalineEarthMetal: return "Alkaline earth metal";
                case Category.TransitionMetal: return "Transition metal";
                case Category.BasicMetal: return "Basic metal";
                case Category.Metalloid: return "Metalloid";
                case Category.Nonmetal: return "Nonmetal";
                case Category.Halogen: return "Halogen";
                case Category.NobleGas: return "Noble gas";
                case Category.Lanthanide: return "Lanthanide";
                case Category.Actinide: return "Actinide";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Returns the background colour for a category, parsing its hex string anew on every call.
        /// Nothing is cached, so calling it for many cells each frame repeats the parsing each
        /// time.
        /// </summary>
        public static Color GetCategoryColor(Category category)
        {
            switch (category)
            {
                case Category.AlkaliMetal: return Hex("FF6666");
                case Category.AlkalineEarthMetal: return Hex("FFDEAD");
                case Category.TransitionMetal: return Hex("FFC0C0");
                case Category.BasicMetal: return Hex("CCCCCC");
                case Category.Metalloid: return Hex("CCCC99");
                case Category.Nonmetal: return Hex("A0FFA0");
                case Category.Halogen: return Hex("FFFF99");
                case Category.NobleGas: return Hex("C0FFFF");
                case Category.Lanthanide: return Hex("FFBFFF");
                case Category.Actinide: return Hex("FF99CC");
                // Unknown and every unlisted category share this light grey, which differs from
                // all the listed category colours.
                default: return Hex("E8E8E8");
            }
        }

        /// <summary>
        /// Returns a colour per orbital block. Block.None, used only by Balance in this table, and
        /// any other value get Color.grey.
        /// </summary>
        public static Color GetBlockColor(Block block)
        {
            switch (block)
            {
                case Block.S: return Hex("F4A6A6");
                case Block.P: return Hex("F4E2A6");
                case Block.D: return Hex("A6C8F4");
                case Block.F: return Hex("A6F4B4");
                default: return Color.grey;
            }
        }

        /// <summary>
        /// Converts a six-digit RGB hex string into an opaque Unity colour. It is used both by the
        /// element fields during static initialisation and by the lookup methods at run time.
        /// </summary>
        private static Color Hex(string rgb)
        {
            // Parses the whole string as one base-16 int; a character outside 0-9 and A-F (in
            // either case) throws a FormatException.
            var value = System.Convert.ToInt32(rgb, 16);
            // Each shift brings one byte to the bottom, and the byte cast keeps only its low eight
            // bits. For "FF8000" the value is 0xFF8000, so red is 0xFF = 255, green is 0x80 = 128
            // and blue is 0. Alpha is always 255.
            return new Color32((byte) (value >> 16), (byte) (value >> 8), (byte) value, 255);
        }
    }
}
