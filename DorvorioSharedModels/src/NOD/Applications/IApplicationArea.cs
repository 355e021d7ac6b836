/*
 * Contract for a licence application area: a licence with a multipolygon shape and content
 * identity, plus application details, participants and a work program.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Generic.Assets;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Shared.Models.NOD.Applications
{
	public interface IApplicationArea : ILicence, IMultiPolygonObject, IContentModel
	{
		string[] Blocks { get; set; }
		string Region { get; set; }
		int ApplicationYear { get; set; }
		string Stratigraphic { get; set; }
		string StratigraphicDelimitation { get; set; }

		string ApplicationId { get; set; }
		int ApplicationNo { get; set; }
		string LicenseReferenceForAdditionalAcreage { get; set; }
		string ApplicationDeliveredBy { get; set; }
		string FeePaidBy { get; set; }
		DateTime ExpectedDateGranted { get; set; }
		DateTime ExpectedDateValidTo { get; set; }
		string Comments { get; set; }



		/// <summary>
		/// Participants has no setter; entries are added through AddParticipant, which takes
		/// preferred, lower and upper shares.
		/// </summary>
		List<Participant> Participants { get; }
		WorkProgram WorkProgram { get; }

		void AppendComment(string comment);

		void AddParticipant(string companyName, string operatorPartner, double sharePreferred, double shareLower,
			double shareUpper);

		/// <summary>
		/// Returns the participants as GenericLicensee objects, so they can fill a licensee list.
		/// </summary>
		List<GenericLicensee> GetParticipantsAsLicensees();
	}
}
