/*
 * Groups the plottable attribute values of one referenced content item with that item's data type,
 * content type, id and name, all held as strings. Values is getter-only, so the list instance is
 * fixed at construction, but its items can still be changed.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.NOD.Prospect
{
    public class ProspectPlottingValues
    {
        public string ReferenceDataType { get; set; }
        public string ReferenceContentType { get; set; }
        public string ReferenceContentId { get; set; }
        public string ReferenceContentName { get; set; }
        public List<PlottableProspectAttributeValue> Values { get; }


        public ProspectPlottingValues(string referenceDataType,
            string referenceContentType,
            string referenceContentId,
            string referenceContentName,
            List<PlottableProspectAttributeValue> values)
        {
            ReferenceDataType = referenceDataType;
            ReferenceContentType = referenceContentType;
            ReferenceContentId = referenceContentId;
            ReferenceContentName = referenceContentName;
            Values = values;
        }
    }
}
