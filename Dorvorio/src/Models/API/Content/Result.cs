using System;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// One content entry as the service stores it: id, type, and the files uploaded to it. Also the body of Content/Update.
    /// </summary>
    public class Result
    {
        public string id { get; set; }
        public string contentType { get; set; }
        public string url { get; set; }
        public File[] files { get; set; }
        public bool isPublic { get; set; }
        public bool isPublished { get; set; }
        public DateTime? lastExecutionTime { get; set; }
        public object trigger { get; set; }
    }
}
