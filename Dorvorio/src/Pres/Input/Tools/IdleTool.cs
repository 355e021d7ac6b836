using System;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    /// <summary>
    /// No tool: the map is only navigated and clicked. It is what ToolsManager reports once a tool
    /// is cancelled.
    /// </summary>
    public class IdleTool : DorvorioTool
    {
        public override string Name => "Idle";
        public override Sprite Icon => null;
        public override string TooltipText => "";
        public override ToolType Type => ToolType.Idle;
        public override StartActionInput StartInput => StartActionInput.OnRelease;
        public override bool    EditMode    => false;
        public override Action  StartToolAction => () => {};
        public override Action  OnCancel => () => {};
    }
}
