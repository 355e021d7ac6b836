/*
 * Represents a prospect as a polygon shape that holds three Case objects numbered 1, 2 and 3. One
 * constructor pair builds all three cases from a shared prospect type, hydrocarbon case and play.
 * The other pair accepts prebuilt cases and fills any missing one with a Case built from the name
 * only.
 */
using System;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class NpdProspectCases : PolygonObject, INpdProspectCases
    {
        public string ContentType
        {
            get { return "Prospect"; }
        }

        public Guid ContentId { get; }

        public string Name { get; set; }
        
        public Case Case1 { get; }

        public Case Case2 { get; }

        public Case Case3 { get; }

        /// <summary>
        /// Returns a new polygon with no rings on every access, so callers never share one
        /// instance.
        /// </summary>
        public static Polygon EmptyPolygon
        {
            get { return new Polygon(new LineString[0]); }
        }
        public NpdProspectCases(string prospectName, Guid contentId, ProspectType prospectType, HydrocarbonCase hcCase, string play) : this(prospectName, contentId, prospectType, hcCase, play, EmptyPolygon)
        {
        }

        /// <summary>
        /// Newtonsoft.Json deserializes through this constructor; the three cases get identical
        /// inputs and differ only in their number.
        /// </summary>
        [JsonConstructor]
        public NpdProspectCases(string prospectName, Guid contentId, ProspectType prospectType, HydrocarbonCase hcCase,
            string play, Polygon polygon) : base(polygon)
        {
            ContentId = contentId;
            Name = prospectName;
            Case1 = new Case(prospectName, prospectType, hcCase, play, 1);
            Case2 = new Case(prospectName, prospectType, hcCase, play, 2);
            Case3 = new Case(prospectName, prospectType, hcCase, play, 3);
        }


        public NpdProspectCases(Guid contentId, string prospectName, Polygon polygon) : this(contentId, prospectName, polygon, null, null, null)
        {

        }

        public NpdProspectCases(Guid contentId, string prospectName, Polygon polygon, Case case1, Case case2, Case case3) : base(polygon)
        {
            ContentId = contentId;
            Name = prospectName;
            // A null argument is replaced by a Case built from just the name and its number, so
            // Case1 to Case3 are never null after this constructor.
            Case1 = case1 ?? new Case(prospectName, 1);
            Case2 = case2 ?? new Case(prospectName, 2);
            Case3 = case3 ?? new Case(prospectName, 3);
        }
    }
}
