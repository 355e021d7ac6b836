/*
 * Radius-selection counterpart of the box tool: it starts on press and routes start and cancel to
 * SelectionManager.Instance. Those methods are bound whenever the properties are read, so the
 * singleton must already exist.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class RadiusSelectionTool : DorvorioTool
    {
        public override string Name => "Radius selection";
        public override Sprite Icon => null;
        public override string TooltipText => "";
        public override ToolType Type => ToolType.SelectRadius;
        public override StartActionInput StartInput => StartActionInput.OnPress;
        public override bool    EditMode    => true;
        public override Action  StartToolAction { get => SelectionManager.Instance.StartRadiusSelection; }
        public override Action  OnCancel { get => SelectionManager.Instance.CancelSelection; }
    }
}
