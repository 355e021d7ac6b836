/*
 * Keeps undo and redo stacks of revertable states and moves states between them on Ctrl+Z and
 * Ctrl+Y. The stacks are static, so every instance shares them, and each Init replaces them with
 * empty ones. Callers record a change with LogRevertableState.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Input;
using Dorvorio.Undoables;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class UndoManager : AbstractManager
    {
        private static Stack<IRevertableState> _undoStack;
        private static Stack<IRevertableState> _redoStack;

        private OEInput _input => InputHandler.Input;
        private static UndoManager _instance;

        public static UndoManager Instance => GetInstance(ref _instance);

        protected override void Init()
        {
            _undoStack = new Stack<IRevertableState>();
            _redoStack = new Stack<IRevertableState>();
        }

        /// <summary>Ctrl+Z undoes, Ctrl+Y redoes.</summary>
        public void Update()
        {
            if (_input == null || !(_input.CtrlLeft.IsPressed || _input.CtrlRight.IsPressed))
                return;

            // Z is checked first, so if Z and Y are both just pressed only Undo runs.
            if (_input.Z.IsJustPressed)
                Undo();
            else if (_input.Y.IsJustPressed)
                Redo();
        }

        private void Undo()
        {
            if (_undoStack.Count == 0)
            {
                print("Undo stack is empty");
                return;
            }

            try
            {
                // SetState applies the stored state and returns a state pushed onto the other
                // stack, so redoing it reverts the undo. If it throws, the popped state is already
                // gone and the exception is rethrown.
                _redoStack.Push(_undoStack.Pop().SetState());
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Error setting state. "+ e);
                throw;
            }

            LogStacks(false);
        }


        private void Redo()
        {
            if (_redoStack.Count == 0)
            {
                print("Redo stack is empty");
                return;
            }
            try
            {
                _undoStack.Push(_redoStack.Pop().SetState());
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Error setting state. "+ e);
                throw;
            }

            
            LogStacks(false);
        }

        /// <summary>
        /// A new change clears the redo history, since redo states no longer follow from the
        /// current state.
        /// </summary>
        public void LogRevertableState(IRevertableState state)
        {
            _undoStack.Push(state);
            _redoStack.Clear();
        }


        private void LogStacks(bool before = true)
        {
            print((before ? "before: " : "after: ") + $"undo count: {_undoStack.Count}, redo count: {_redoStack.Count}");
        }
    }
}
