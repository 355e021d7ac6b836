using System.Collections.Generic;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// The operator's history of a wellbore, as titled sections of paragraphs.
    /// </summary>
    public interface IWellHistory
    {
        IList<(string Title, string[] Paragraphs)> Sections { get; }
    }
}
