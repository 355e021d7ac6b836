/*
 * Models an application area as a multipolygon shape with identity and applicant metadata. Name
 * and ContentId are fixed at construction, the other metadata stays settable, and comments build
 * up rather than being overwritten.
 */
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.GeoJson.Models;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NPD.Applications
{
    public class ApplicationArea : MultiPolygonObject, IApplicationArea
    {
        private string _comments;

        public string ContentType
        {
            get { return "ApplicationArea"; }
        }

        public Guid ContentId { get; }

        public string Name { get; }

        public int ObjectId { get; set; }

        public string OperatorApplicantName { get; set; }

        public string[] PartnerApplicantNames { get; set; }

        public int ApplicationYear { get; set; }

        public string Stratigraphic { get; set; }

        public int ApplicationNo { get; set; }

        /// <summary>
        /// Assigning Comments appends to the existing text instead of replacing it, so setting "a"
        /// and then "b" leaves "ab".
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set { AppendComment(value); }
        }

        public ApplicationArea(string name, Guid contentId, IList<double[][]> points) : base(points)
        {
            Name = name;
            ContentId = contentId;
            // Starts as an empty array rather than null, as in the other two constructors.
            PartnerApplicantNames = new string[] { };
        }
        public ApplicationArea(string name, Guid contentId) : base(new MultiPolygon(new List<Polygon>()))
        {
            Name = name;
            ContentId = contentId;
            PartnerApplicantNames = new string[] { };
        }

        /// <summary>
        /// Newtonsoft.Json deserializes through this constructor, matching the JSON properties to
        /// the name, contentId and geo parameters.
        /// </summary>
        [JsonConstructor]
        public ApplicationArea(string name, Guid contentId, MultiPolygon geo) : base(geo)
        {
            Name = name;
            ContentId = contentId;
            PartnerApplicantNames = new string[] { };
        }

        public void AppendComment(string comment)
        {
            // _comments starts as null, and C# concatenation treats null as empty, so the first
            // append yields just the comment.
            _comments += comment;
        }
    }
}
