using System;
using System.Collections.Generic;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Body of Content/RawDataForContentList: a content type and the ids to fetch.
    /// </summary>
    public class ContentTypeAndGuidListDto
    {
        public string ContentType { get; }
        public List<Guid> Ids { get; }

        public ContentTypeAndGuidListDto(string contentType, List<Guid> ids)
        {
            ContentType = contentType;
            Ids = ids;
        }
    }
}
