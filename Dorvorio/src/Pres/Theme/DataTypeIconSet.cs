/*
 * Holds one sprite per map data type, facility kind and area grid, all assigned on a single asset
 * in the inspector. The theme reads this asset through LocalApplicationSettings, so every theme
 * shares the same set. Nothing here checks for a missing sprite, so a slot left empty in the
 * inspector reads as null to its caller.
 */
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// Theme asset holding the sprite of each data type and facility kind; each field is assigned
    /// in the inspector and exposed read-only.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorrevia/Theme/Assets/Iconsets/Data Types")]
    public class DataTypeIconSet : ScriptableObject
    {
        /// <summary>
        /// Unity stores inspector assignments by field name. Renaming any of these fields drops the
        /// sprite already set on the asset unless the old name is kept with FormerlySerializedAs.
        /// </summary>
        [SerializeField] private Sprite _structuralElements;
        [SerializeField] private Sprite _faultsAndBoundaries;
        [SerializeField] private Sprite _publishedPlayOutlines;
        [SerializeField] private Sprite _prospect;
        [SerializeField] private Sprite _licence;
        [SerializeField] private Sprite _field;
        [SerializeField] private Sprite _discovery;
        /// <summary>
        /// The facility and infrastructure slots follow. Each kind has its own sprite, with no
        /// fallback to _mainFacility when a slot is empty.
        /// </summary>
        [SerializeField] private Sprite _mainFacility;
        [SerializeField] private Sprite _wellbore;
        [SerializeField] private Sprite _wellpath;
        [SerializeField] private Sprite _pipeline;
        [SerializeField] private Sprite _powerLine;
        [SerializeField] private Sprite _geoSurface;
        [SerializeField] private Sprite _company;
        /// <summary>
        /// Blocks, Quadrants and SubAreas each get their own sprite.
        /// </summary>
        [SerializeField] private Sprite _blocks;
        [SerializeField] private Sprite _quadrants;
        [SerializeField] private Sprite _subAreas;
        [SerializeField] private Sprite _baa;
        [SerializeField] private Sprite _coral;
        [SerializeField] private Sprite _possibleCoral;
        [SerializeField] private Sprite _boulder;
        [SerializeField] private Sprite _quanorenn;
        [SerializeField] private Sprite _factory;
        [SerializeField] private Sprite _fpsoFacility;
        [SerializeField] private Sprite _subseaFacility;
        [SerializeField] private Sprite _windTurbine;
        [SerializeField] private Sprite _powerTransformer;

        /// <summary>
        /// Get-only properties stop callers from swapping a sprite on the shared asset. A new
        /// sprite has to be set in the inspector or in the field itself.
        /// </summary>
        public Sprite StructuralElements => _structuralElements;
        public Sprite FaultsAndBoundaries => _faultsAndBoundaries;
        public Sprite PublishedPlayOutlines => _publishedPlayOutlines;
        public Sprite Prospect => _prospect;
        public Sprite Licence => _licence;
        public Sprite Field => _field;
        public Sprite Discovery => _discovery;
        public Sprite MainFacility => _mainFacility;
        public Sprite Wellbore => _wellbore;
        public Sprite Wellpath => _wellpath;
        public Sprite Pipeline => _pipeline;
        public Sprite PowerLine => _powerLine;
        public Sprite GeoSurface => _geoSurface;
        public Sprite Company => _company;
        public Sprite Blocks => _blocks;
        public Sprite Quadrants => _quadrants;
        public Sprite SubAreas => _subAreas;
        public Sprite BAA => _baa;
        public Sprite Coral => _coral;
        public Sprite PossibleCoral => _possibleCoral;
        public Sprite Boulder => _boulder;
        public Sprite Quanorenn => _quanorenn;
        public Sprite Factory => _factory;
        public Sprite FpsoFacility => _fpsoFacility;
        public Sprite SubseaFacility => _subseaFacility;
        public Sprite WindTurbine => _windTurbine;
        public Sprite PowerTransformer => _powerTransformer;
    }
}
