using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A menu row that opens a web address.
    /// </summary>
    public class UrlAction : IMenuRow
    {
        public MenuRowType RowType => MenuRowType.OpenUrlAction;
        public string Label { get; }
        public Sprite Icon => null;
        public string Url { get; }

        public UrlAction(string label, string url)
        {
            Label = label;
            Url = url;
        }
    }
}
