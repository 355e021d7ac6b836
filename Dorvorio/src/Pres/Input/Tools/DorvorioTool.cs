/*
 * Describes an input tool as read-only properties that other code reads. These cover how the tool
 * is shown to the user, which input starts it and whether it counts as an edit-mode tool. Two
 * actions are also supplied: one run to start the tool and one run on cancel.
 */
using System;
using UnityEngine;

namespace Dorvorio.Pres.Input.Tools
{
    public abstract class DorvorioTool
    {
        public abstract string          Name                { get; }
        public abstract Sprite          Icon                { get; }
        public abstract string          TooltipText         { get; }
        public abstract ToolType        Type                { get; }
        public abstract StartActionInput      StartInput          { get; }
        public abstract bool            EditMode            { get; }

        public abstract Action          StartToolAction     { get; }
        public abstract Action          OnCancel            { get; }
    }
}
