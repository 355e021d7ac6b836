/*
 * Ties a list of licensees to one referenced content item and the data provider it came from. It
 * is built either from values directly or from a transfer object.
 */
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Shared.Models.Internal.DataManagement;
using System;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Generic.Assets
{
	public class AssetLicensees : IContentReference, ILicenced
	{
		public string ReferenceContentType { get; }
		public Guid ReferenceContentId { get; }
		public string ReferenceDataType { get; }
		public string ReferenceContentName { get; }
		public string Source { get; }
		public DataProvider DataProvider { get; }
		public List<ILicensee> Licensees { get; }


		public AssetLicensees(string referenceContentType, Guid referenceContentId, string referenceDataType,
			string referenceContentName, DataProvider dataProvider, List<ILicensee> licensees)
		{
			ReferenceContentType = referenceContentType;
			ReferenceContentId = referenceContentId;
			ReferenceDataType = referenceDataType;
			ReferenceContentName = referenceContentName;
			// Source is taken from the provider's name, so objects built this way always have a
			// Source that matches their DataProvider.
			Source = dataProvider.Name;
			DataProvider = dataProvider;
			Licensees = licensees;
		}

		public AssetLicensees(AssetLicenseesDto dto)
		{
			ReferenceContentType = dto.ReferenceContentType;
			// Guid.Parse throws if the DTO's id text is not a valid Guid, so a bad id stops
			// construction.
			ReferenceContentId = Guid.Parse(dto.ReferenceContentId);
			ReferenceDataType = dto.ReferenceDataType;
			ReferenceContentName = dto.ReferenceContentName;
			Source = dto.Source;
			DataProvider = new DataProvider(dto.DataProvider);
			// Starts as an empty new list, so Licensees is never null even when the DTO has no
			// licensees; entries are copied into this list instead of sharing the DTO's list.
			Licensees = new List<ILicensee>();
			if(dto.Licensees != null && dto.Licensees.Count > 0)
			{
				foreach(var l in dto.Licensees)
				{
					Licensees.Add(l);
				}
			}
		}
	}
}
