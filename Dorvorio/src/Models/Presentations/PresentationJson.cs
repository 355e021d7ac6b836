using System;
using System.Linq;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.Presentations;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Newtonsoft.Json;

namespace Dorvorio.Models.Presentations
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// JSON form of a presentation, as saved to the cloud and to files.
    /// </summary>
    public class PresentationJson : ISerializable<Presentation>
    {
        public Guid ContentId;
        public string Name;
        public AuditInfoDto AuditInfo;
        public SlideJson[] Slides = Array.Empty<SlideJson>();

        public PresentationJson()
        {
        }

        public PresentationJson(Presentation presentation)
        {
            ContentId = presentation.ContentId;
            Name = presentation.Name;
            AuditInfo = presentation.AuditInfo != null ? new AuditInfoDto(presentation.AuditInfo) : null;
            Slides = presentation.Slides.Select(s => new SlideJson(s)).ToArray();
        }

        public Presentation ToNiceObject()
        {
            return Presentation.Load(ContentId, AuditInfo != null ? new AuditInfo(AuditInfo) : null, Name,
                (Slides ?? Array.Empty<SlideJson>()).Select(s => s.ToNiceObject()).ToArray());
        }

        /// <summary>
        /// Reads what it can: members that fail to parse are skipped instead of failing the whole
        /// presentation.
        /// </summary>
        public static PresentationJson ParseDebug(string text)
        {
            return JsonConvert.DeserializeObject<PresentationJson>(text, new JsonSerializerSettings
            {
                Error = (_, args) => args.ErrorContext.Handled = true
            });
        }
    }
}
