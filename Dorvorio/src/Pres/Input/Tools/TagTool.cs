/*
 * Tagging tool started on release that runs TagsManager.Instance.TryTaggedHoveredMapObject. Unlike
 * every other tool here, its EditMode is false, and its cancel action does nothing.
 */
using System;
using Dorvorio.Pres.MapObjects.Tags;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class TagTool : DorvorioTool
    {
        public override string Name => "Tag";
        public override Sprite Icon { get; }
        public override string TooltipText => "Click to tag/untag\nClick ESC to cancel";
        public override ToolType Type => ToolType.Tag;
        public override StartActionInput StartInput => StartActionInput.OnRelease;
        public override bool    EditMode    => false;
        public override Action StartToolAction => TagsManager.Instance.TryTaggedHoveredMapObject;
        public override Action OnCancel { get => () => {}; }
    }
}
