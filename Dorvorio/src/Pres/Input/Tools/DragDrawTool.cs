/*
 * Freehand draw tool that starts on press, since drawing follows the held left button. Its start
 * action readies drag drawing in ToolsManager.Instance, bound when the property is read.
 * Cancelling does nothing here.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public class DragDrawTool : DorvorioTool
    {
        public override string Name => "Draw";
        public override Sprite Icon { get; }
        public override string TooltipText => "Draw with the left mouse button\nClick esc to cancel";
        public override ToolType Type => ToolType.DragDraw;
        public override StartActionInput StartInput => StartActionInput.OnPress; 
        public override bool    EditMode    => true;
        public override Action StartToolAction => ToolsManager.Instance.ReadyDragDrawTool;
        public override Action OnCancel { get => () => {}; }
    }
}
