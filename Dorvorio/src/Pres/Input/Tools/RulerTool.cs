/*
 * Multi-point ruler started on release, since each click adds a point and a double-click finishes.
 * Its start action readies the ruler in ToolsManager.Instance, bound on each property read, and
 * cancel does nothing.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class RulerTool : DorvorioTool
    {
        public override string Name => "Ruler";
        public override Sprite Icon { get; }
        public override string TooltipText => "Click to add a point\nDouble-click to finish\nPress ESC to cancel";
        public override ToolType Type => ToolType.Ruler;
        public override StartActionInput StartInput => StartActionInput.OnRelease;
        public override bool    EditMode    => true;
        public override Action StartToolAction => ToolsManager.Instance.ReadyRulerTool;
        public override Action OnCancel { get => () => {}; }
    }
}
