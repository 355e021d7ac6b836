using System;
using System.Linq;
using Dorvorio.Pres.Presentations;

namespace Dorvorio.Models.Presentations.Old
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// The first presentation format, whose slides carry their background image itself. It is
    /// only read, and converted to the current format.
    /// </summary>
    public class PresentationJsonOld
    {
        public Guid Id;
        public string Name;
        public string Author;
        public DateTime Created;
        public DateTime Updated;
        public SlideJsonOld[] Slides = Array.Empty<SlideJsonOld>();

        public Presentation ToPresentationNew()
        {
            return Presentation.Load(Id, new AuditInfo(Author, Created, Updated), Name,
                (Slides ?? Array.Empty<SlideJsonOld>()).Select(s => s.ToSlideNew()).ToArray());
        }
    }
}
