/*
 * A presentation slide's stored state: identification and thumbnail, how the view navigates to and
 * enters it, and which layer, filter and layout settings apply, with layer settings keyed by Guid.
 * Only AuditInfo and GraphicsOverlay are get-only; every other property can be replaced.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Filters;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using UnityEngine;

namespace Dorvorio.Pres.Presentations
{
    public interface ISlide
    {
        AuditInfo AuditInfo { get; }
        string Name { get; set; }
        string Number { get; set; }
        Texture2D Thumbnail { get; set; }
        NavigationProperties NavigationProperties { get; set; }
        float EnterSpeed { get; set; }
        Dictionary<Guid, Layers.ISubLayerSettings> LayerSettings { get; set; }
        FilterSettings FilterSettings { get; set; }
        UiLayoutSettings UiLayoutSettings { get; set; }
        SlideGraphicsOverlay GraphicsOverlay { get; }
    }
}
