/*
 * Point map object for facilities whose sprite depends on a FacilityKind parsed once, in the
 * constructor, from the feature's "Kind" property.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.NPD.Facilities;
using Dorvorio.IO.utils;
using Dorvorio.Pres.Input;

using UnityEngine;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
    public class Facility : AbstractPointMapObject
    {
        #region Override Fields
        
        public override DataType DataType => DataType.NpdFacility;
        public override Action OnPropertiesUpdated { get; set; }

        public FacilityKind FacilityKind { get; }
        /// <summary>
        /// Looked up through ImageFactory again on every access.
        /// </summary>
        public override Sprite Sprite => ImageFactory.GetSpriteByFacilityKind(FacilityKind);
        
        #endregion

        public Facility(Feature facility, SubLayer layer) : base(facility, layer)
        {
            string fclKind = facility.TryGetPropertyWithName("Kind");
            FacilityKind = ParseFacilityType(fclKind);
        }

        public static FacilityKind ParseFacilityType(string fclKind)
        {
            // Removes spaces and parses case-insensitively, so a value written as "Some Kind"
            // matches a member named SomeKind. Enum.Parse throws when no member matches, and a
            // null input fails at Replace.
            string fclReplacedWhiteSpaces = fclKind.Replace(" ", "");

            return (FacilityKind)Enum.Parse(typeof(FacilityKind), fclReplacedWhiteSpaces, true);
        }
        protected override void CheckDependencies() { }
    }
}
