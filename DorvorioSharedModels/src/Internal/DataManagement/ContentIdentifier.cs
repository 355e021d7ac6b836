/*
 * Immutable record of five values that identify one piece of content, all set once by the
 * constructor. ToString renders the whole object as compact single-line JSON through Newtonsoft.
 */
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    public class ContentIdentifier
    {
        public string Label { get; }
        public string Name { get; }
        public string ContentType { get; }
        public DataType DataType { get; }
        public System.Guid ContentId { get; }
        public ContentIdentifier(string label, string name, string contentType, DataType dataType, System.Guid contentId)
        {
            Label = label;
            Name = name;
            ContentType = contentType;
            DataType = dataType;
            ContentId = contentId;
        }

        /// <summary>
        /// Serializes every public property, so the text grows when a property is added;
        /// Formatting.None keeps it on one line.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
    
}
