using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A menu row that only shows text, as a header or a note.
    /// </summary>
    public class MenuRowText : IMenuRow
    {
        public MenuRowType RowType => MenuRowType.Text;
        public string Label { get; }
        public Sprite Icon { get; }
        public MenuRowTextType TextType { get; }

        public MenuRowText(string text, MenuRowTextType textType) : this(null, text, textType)
        {
        }

        public MenuRowText(Sprite icon, string text, MenuRowTextType textType)
        {
            Icon = icon;
            Label = text;
            TextType = textType;
        }
    }
}
