/*
 * Click-draw tool that starts on release, with a double-click finishing per its tooltip. Each read
 * of StartToolAction binds a new delegate to ToolsManager.Instance, which must exist at that
 * point. Cancelling does nothing here.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class ClickDrawTool : DorvorioTool
    {
        public override string Name => "Click draw";
        public override Sprite Icon { get; }
        public override string TooltipText => "Click to add a point\nDouble-click to finish\nPress ESC to cancel";
        public override ToolType Type => ToolType.ClickDraw;
        public override StartActionInput StartInput => StartActionInput.OnRelease;
        public override bool    EditMode    => true;
        public override Action StartToolAction => ToolsManager.Instance.ReadyClickDrawTool;
        public override Action OnCancel { get => () => {}; }
    }
}
