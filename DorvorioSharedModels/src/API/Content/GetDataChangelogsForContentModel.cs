/*
 * Models a content changelog reply. The result array holds one entry per referenced item, and each
 * entry maps a point in time to the attribute changes made at that time; each change pairs an
 * attribute name with its old and new values.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.API.Content
{
	public class GetDataChangelogsForContentModel
	{
		public DataChangelogDto[] result;
	}

	public class DataChangelogDto
	{
		public string ContentId { get; }
		public string ContentType { get; }
		public string ReferenceContentType { get; }
		public string ReferenceContentId { get; }
		public string ReferenceDataType { get; }
		public string ReferenceContentName { get; }
		public string Source { get; set; }
		/// <summary>
		/// Keyed by time, so one timestamp can carry several attribute changes in its array.
		/// </summary>
		public Dictionary<DateTime, ChangelogItemDto[]> History { get; }


	
		/// <summary>
		/// Every property except Source is get-only, so this constructor is the only place those
		/// values are set.
		/// </summary>
		public DataChangelogDto(string contentId, string contentType, string referenceContentType, string referenceContentId, 
								string referenceDataType, string referenceContentName, string source, 
								Dictionary<DateTime, ChangelogItemDto[]> history)
		{
			ContentId = contentId;
			ContentType = contentType;
			ReferenceContentType = referenceContentType;
			ReferenceContentId = referenceContentId;
			ReferenceDataType = referenceDataType;
			ReferenceContentName = referenceContentName;
			Source = source;
			History = history;
		}
	}

	public class ChangelogItemDto
	{
		public string AttributeName { get; }
		public object OldValue { get; }
		public object NewValue { get; }

		public ChangelogItemDto(string attributeName, object oldValue, object newValue)
		{
			AttributeName = attributeName;
			OldValue = oldValue;
			NewValue = newValue;
		}
	}
}
