/*
 * Models a licence application area on top of GenericLicence, always registered as
 * LicenceType.Application except through the third constructor. The constructors differ only in
 * how geometry arrives: as point lists, as a MultiPolygon during JSON deserialization, or as an
 * empty point list. Each one creates an empty WorkProgram and Participants list, so callers can
 * add to them without null checks. Participants are added through AddParticipant and can be
 * projected to generic licensees. Comments accumulate across assignments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.Generic.Assets;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NOD.Applications
{
    public class ApplicationArea : GenericLicence, IApplicationArea
    {
        public string ContentType => "ApplicationArea";
        public Guid ContentId { get; }
        public string[] Blocks { get; set; }
        public string Region { get; set; }
        public int ApplicationYear { get; set; }
        public string Stratigraphic { get; set; }
        public string StratigraphicDelimitation { get; set; }
        public string ApplicationId { get; set; }
        public int ApplicationNo { get; set; }
        public string LicenseReferenceForAdditionalAcreage { get; set; }
        public string ApplicationDeliveredBy { get; set; }
        public string FeePaidBy { get; set; }
        public DateTime ExpectedDateGranted { get; set; }
        public DateTime ExpectedDateValidTo { get; set; }
        private string _comments;
        /// <summary>
        /// Assigning Comments appends to the existing text instead of replacing it. Setting "a" and
        /// then "b" leaves "ab", with no separator inserted.
        /// </summary>
        public string Comments { get => _comments;
            set { AppendComment(value); }
        }

        public List<Participant> Participants { get; }
        public WorkProgram WorkProgram { get; }

        public ApplicationArea(string name, int objectId, string operatorName, Country countryCode, Guid contentId, IList<double[][]> points)
            : base(name, objectId, operatorName, countryCode, LicenceType.Application, points)
        {
            ContentId = contentId;
            WorkProgram = new WorkProgram();
            Participants = new List<Participant>();
        }

        /// <summary>
        /// Newtonsoft picks this overload when deserializing and matches JSON properties to these
        /// parameters by name.
        /// </summary>
        [JsonConstructor]
        public ApplicationArea(string name, int objectId, string operatorName, Country countryCode, Guid contentId,
            MultiPolygon geo)
            : base(name, objectId, operatorName, countryCode, LicenceType.Application, geo)
        {
            ContentId = contentId;
            WorkProgram = new WorkProgram();
            Participants = new List<Participant>();
        }

        /// <summary>
        /// Uses no geometry points and Guid.Empty as ContentId, and lets the caller choose the
        /// licence type instead of fixing it to Application.
        /// </summary>
        public ApplicationArea(string name, int id, string operatorName, Country countryCode, LicenceType licenceType)
            : base(name, id, operatorName, countryCode, licenceType, new List<double[][]>())
        {
            ContentId = Guid.Empty;
            WorkProgram = new WorkProgram();
            Participants = new List<Participant>();
        }

        public void AppendComment(string comment)
        {
            _comments += comment;
        }

        public void AddParticipant(string companyName, string operatorPartner, double sharePreferred,
            double shareLower, double shareUpper)
        {
            Participants.Add(new Participant(companyName, operatorPartner, sharePreferred, shareLower, shareUpper));
        }

        /// <summary>
        /// Builds a new list on each call from each participant's company name and preferred share.
        /// Lower and upper shares and the operator/partner text are dropped.
        /// </summary>
        public List<GenericLicensee> GetParticipantsAsLicensees()
        {
            return Participants.Select(x => new GenericLicensee(x.CompanyName, x.SharePreferred)).ToList();
        }
    }
}
