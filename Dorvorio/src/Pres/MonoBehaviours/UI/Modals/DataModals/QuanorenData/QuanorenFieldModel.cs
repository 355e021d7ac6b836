using System.Collections.Generic;
using System.Linq;
using Dorvorio.Shared.Models.JALLATOR;
using Newtonsoft.Json;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData
{
    /// <summary>
    /// One Quanorenn field data document of a field or discovery: its type and its values, with
    /// the JALLATOR licensees of the asset when they are known.
    /// </summary>
    public class QuanorenFieldModel
    {
        public string Name;
        public string Type;
        public Dictionary<string, object> Values;
        public JallatorOwnership[] Licencees;

        /// <summary>
        /// One model per document; each document holds a "Type" and its "Values".
        /// </summary>
        public static QuanorenFieldModel[] ParseModel(Dictionary<string, object>[] documents, string name)
        {
            return documents.Select(d => new QuanorenFieldModel
            {
                Name = name,
                Type = d["Type"].ToString(),
                Values = d.TryGetValue("Values", out var values) && values != null
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(values.ToString())
                    : new Dictionary<string, object>()
            }).ToArray();
        }
    }
}
