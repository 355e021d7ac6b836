/*
 * Holds string attribute-value pairs. Every constructor ends in the dictionary constructor, which
 * copies each entry through SetData into Data.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    public class ProspectData
    {
        public ProspectData(): this(new string[] { }) { }

        /// <summary>
        /// Each attribute name starts with an empty value; ToDictionary throws if the array repeats
        /// a name.
        /// </summary>
        public ProspectData(string[] attributes) : this(attributes.ToDictionary(k => k, _ => "")) { }
        public readonly Dictionary<string, string> Data = new Dictionary<string, string>();

        public ProspectData(Dictionary<string, string> attributes)
        {
            if (attributes != null)
            {
                foreach (var attribute in attributes)
                {
                    SetData(attribute.Key, attribute.Value);
                }
            }
        }

        /// <summary>
        /// Inserts a new key or overwrites an existing one, so setting an attribute twice does not
        /// throw.
        /// </summary>
        public void SetData(string attribute, string value)
        {
            if (Data.ContainsKey(attribute))
            {
                Data[attribute] = value;
            }
            else
            {
                Data.Add(attribute, value);
            }
        }
    }
}
