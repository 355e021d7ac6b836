/*
 * Holds an immutable set of label, name, content type, data type and content ID that together
 * identify one piece of content. ToString serializes the whole object to one-line JSON with
 * Newtonsoft, so its string form carries all five properties.
 */
using System;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
    /// <summary>
    /// Class used for serializing info panel tab `DrawingReference`
    /// </summary>
    public class ContentIdentifier
    {
        public string Label { get; }

        public string Name { get; }

        public string ContentType { get; }

        public DataType DataType { get; }

        public Guid ContentId { get; }

        public ContentIdentifier(
	        string label, 
	        string name, 
	        string contentType, 
	        DataType dataType, 
	        Guid contentId)
        {
	        Label = label;
            Name = name;
            ContentType = contentType;
            DataType = dataType;
            ContentId = contentId;
        }

        public override string ToString()
        {
	        // Formatting.None writes no line breaks or indentation.
	        return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
}
