// Plain stand-in for TextMeshPro (TMPro): the text enums the project uses.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Italic = 2,
        Underline = 4
    }

    public enum FontWeight
    {
        Regular = 400,
        Bold = 700
    }

    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        Center,
        MidlineLeft,
        MidlineRight
    }

    public enum TextOverflowModes
    {
        Overflow,
        Ellipsis
    }
}
