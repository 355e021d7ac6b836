/*
 * Models a presentation as a name, a thumbnail and a rearrangeable list of slides, and funnels
 * edits into one OnAnyChange callback. The constructor subscribes to name changes, to each slide's
 * OnChanged and to the slide collection. It adds or removes slide subscriptions as slides enter or
 * leave the list. OnAnyChange in turn calls AuditInfo.MarkModified. Instances come from New, with
 * a fresh id, the current audit info, a default name and no slides, or from Load with stored
 * values. UnLoad clears the watchable and OnAnyChange handlers and unloads every slide.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.AuditInfo;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.Presentations
{
    public class Presentation : IContentModel, IPermissionObject
    {
        // actually this could better looking when implemented with source generator.

        // Watchables: Good for listeners fields. 
        // When not directly needed in inspector, having view of value should be used. 
        // Avoid: When not used, prefer primitives
        public readonly Watchable<string> WatchableName = new Watchable<string>("");
        /// <summary>
        /// Thumbnail changes are not subscribed in the constructor, so they do not raise
        /// OnAnyChange.
        /// </summary>
        public readonly Watchable<Texture2D> WatchableThumbnail = new Watchable<Texture2D>();
        public readonly RearrangableList<Slide> SlideCollection;
        
        public string ContentType => ContentTypeConstants.Presentation;
        public Guid ContentId { get; }
        
        public PermissionLoader PermissionLoader { get; }

        public Action OnAnyChange;
        
        public AuditInfo AuditInfo { get; }

        public string Name
        {
            // Returns the watchable through its implicit conversion to string; the setter assigns
            // Value so the watchable's listeners see the change.
            get => WatchableName;
            set => WatchableName.Value = value;
        }

        public Texture2D Thumbnail
        {
            get => WatchableThumbnail;
            set => WatchableThumbnail.Value = value;
        }
        
        public IEnumerable<Slide> Slides => SlideCollection;
        public int SlideCount => SlideCollection?.Count ?? 0;

        string _file;
        
        Presentation() : this(
            Guid.NewGuid(),
            AuditInfoUtils.GetCurrent(),
            "New presentation",
            new Slide[0])
        {
            
        }
        
        /// <summary>
        /// Each read of New builds a separate presentation with its own Guid.
        /// </summary>
        public static Presentation New => new Presentation();

        Presentation(Guid id, AuditInfo auditInfo, string name, Slide[] slides)
        {
            ContentId = id;
            AuditInfo = auditInfo;
            PermissionLoader = new PermissionLoader(id, name);
            PermissionLoader.AutoRetryOnEmptyPermissions = true;
            PermissionLoader.Refresh();
            // Set runs before OnValueChanged is subscribed, so the initial name cannot reach
            // OnContentsChanged.
            WatchableName.Set(name);
            WatchableName.OnValueChanged += OnContentsChanged;
            // Slides passed in are hooked here because the OnAdded handler below is attached after
            // the list is built and so only covers later additions.
            foreach (var s in slides)
                s.OnChanged += OnContentsChanged;

            SlideCollection = new RearrangableList<Slide>(slides);
            SlideCollection.OnAnyChange += OnContentsChanged;
            SlideCollection.OnAdded += (Slide s) => { s.OnChanged += OnContentsChanged; };
            SlideCollection.OnRemoved += (Slide s) => { s.OnChanged -= OnContentsChanged; };

            OnAnyChange += AuditInfo.MarkModified;
        }
        public static Presentation Load(Guid id, AuditInfo auditInfo, string name, Slide[] slides)
        {
            return new Presentation(id, auditInfo, name, slides);
        }
    

        public void UnLoad()
        {
            WatchableName.OnChanged = null;
            WatchableName.OnValueChanged = null;

            WatchableThumbnail.OnChanged = null;
            WatchableThumbnail.OnValueChanged = null;

            OnAnyChange = null;
            foreach (var slide in Slides)
                slide.UnLoad();
        }

        void TrackSlide(Slide s) => s.OnChanged += OnContentsChanged;
        void UntrackSlide(Slide s) => s.OnChanged -= OnContentsChanged;

        private void OnContentsChanged()
        {
       
            // After UnLoad OnAnyChange is null, so later changes invoke nothing.
            OnAnyChange?.Invoke();
        }
    }
}
