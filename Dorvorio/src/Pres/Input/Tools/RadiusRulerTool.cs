/*
 * Radius-measuring tool started on press, to match its click-and-drag use. The start action binds
 * ToolsManager.Instance.ReadyRadiusRulerTool on each read, so ToolsManager must exist then, and
 * cancelling through this object does nothing.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class RadiusRulerTool : DorvorioTool
    {
        public override string Name => "Radius Ruler";
        public override Sprite Icon { get; }
        public override string TooltipText => "Click and drag to measure radius\nClick ESC to cancel";
        public override ToolType Type => ToolType.Radius;
        public override StartActionInput StartInput => StartActionInput.OnPress;
        public override bool    EditMode    => true;
        public override Action StartToolAction => ToolsManager.Instance.ReadyRadiusRulerTool;
        public override Action OnCancel { get => () => {}; }
    }
}
