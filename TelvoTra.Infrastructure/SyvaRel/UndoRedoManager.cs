/*
 * Keeps a bounded undo history and a redo stack of commands, with a pause counter that stops
 * recording while commands are being replayed or rolled back. Push records a command and empties
 * redo. Undo and Redo move the top command between the two stacks inside a pause region, so
 * changes made by the replayed command are not recorded again. Command groups are
 * UndoRedoCommandList entries on the undo stack, and while the top entry reports IsInitializing,
 * later pushes go into it instead of onto the stack. Disposing a CommandGroup either closes its
 * group or, if it gathered no commands, rolls it back.
 */
namespace SyvaRel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class UndoRedoManager
    {
        /// <summary>
        /// Pauses the manager when created and resumes it on the first Dispose; clearing Manager
        /// there makes a second Dispose do nothing, so the pause count is not lowered twice.
        /// </summary>
        public class DiscardChangesRegion : IDisposable
        {
            private UndoRedoManager Manager { get; set; }

            public DiscardChangesRegion(UndoRedoManager manager)
            {
                this.Manager = manager;
                this.Manager.Pause();
            }

            public void Dispose()
            {
                if (this.Manager != null)
                {
                    this.Manager.Resume();
                    this.Manager = null;
                }
            }
        }

        public class CommandGroup : IDisposable
        {
            public UndoRedoCommandList Commands { get; private set; }
            private UndoRedoManager Rollbacker { get; }
            public bool IsDisposed { get; private set; }

            public CommandGroup(UndoRedoManager rollbacker, UndoRedoCommandList commands)
            {
                this.Commands = commands;
                this.Rollbacker = rollbacker;
            }

            public void RollbackChanges()
            {
                this.Rollbacker.RollbackChanges();
            }

            /// <summary>
            /// A group that collected no commands is removed through RollbackChanges rather than
            /// left as an empty undo step, while a non-empty one ends its current init group;
            /// clearing Commands makes repeated disposal a no-op.
            /// </summary>
            public void Dispose()
            {
                if (this.Commands != null)
                {
                    if (this.Commands.InnerCommandCount() == 0)
                    {
                        this.RollbackChanges();
                    }
                    else
                    {
                        this.Commands.EndCurrentInitGroup();
                    }
                    this.Commands = null;
                    this.IsDisposed = true;
                }
            }
        }

        /// <summary>
        /// Read when each manager is constructed, so changing it affects only managers created
        /// afterwards.
        /// </summary>
        public static int UndoLimit { get; set; } = 99;

        private LimitStack undoStack = new LimitStack(UndoLimit);
        private Stack<IUndoRedoCommand> redoStack = new Stack<IUndoRedoCommand>();

        /// <summary>
        /// Nesting depth of Pause calls; commands are recorded only at zero, and Resume never takes
        /// it below zero, so extra Resume calls are ignored.
        /// </summary>
        private int pauseCount = 0;

        public UndoRedoManager()
        {
        }

        public void Clear()
        {
            // Leaves pauseCount unchanged, so an open discard region stays in effect.
            this.undoStack.Clear();
            this.redoStack.Clear();
        }

        public void Push(IUndoRedoCommand command)
        {
            // Nothing to do when paused.
            if (this.pauseCount == 0)
            {
                /// Put the undo command on top of the stack and discard all redo.
                this.redoStack.Clear();
                // When the top entry is an initializing group, LimitStack adds the command into
                // that group instead of as a new entry.
                this.undoStack.Push(command);
            }
        }

        public void Undo()
        {
            // Paused so that anything command.Undo pushes is neither recorded nor clears the redo
            // stack being built.
            using (CreateDiscardChangesRegion())
            {
                if (this.CanUndo)
                {
                    // Undo and push it onto the redo stack.
                    var command = this.undoStack.Pop();
                    command.Undo();
                    this.redoStack.Push(command);
                }
            }
        }

        public void Redo()
        {
            using (CreateDiscardChangesRegion())
            {
                if (this.CanRedo)
                {
                    // Redo and push it onto the undo stack.
                    var command = this.redoStack.Pop();
                    command.Redo();
                    this.undoStack.Push(command);
                }
            }
        }

        public bool CanUndo => this.undoStack.Count > 0;

        public bool CanRedo => this.redoStack.Count > 0;

        public void Pause()
        {
            this.pauseCount += 1;
        }
        public void Resume()
        {
            if (this.pauseCount > 0)
            {
                this.pauseCount -= 1;
            }
        }

        public void Dump()
        {
            foreach (var d in this.undoStack)
            {
            }
            foreach (var d in this.redoStack)
            {
            }
        }

        internal void RollbackChanges()
        {
            // Returns at once while paused, so a CommandGroup disposed inside a discard region
            // leaves the stack untouched.
            if (pauseCount != 0) return;
            using (CreateDiscardChangesRegion())
            {
                // Only the top entry is considered, and only when it is a command list that is
                // still initializing.
                var group = this.undoStack.Count > 0 ? this.undoStack[this.undoStack.Count - 1] as UndoRedoCommandList : null;
                if (group != null && group.IsInitializing)
                {
                    // The top entry rolls back its innermost open group, and is popped only when
                    // it reports that it was that group.
                    if (group.RollbackChanges())
                    {
                        this.undoStack.Pop();
                    }
                }
            }
        }

        public DiscardChangesRegion CreateDiscardChangesRegion()
        {
            return new DiscardChangesRegion(this);
        }

        public CommandGroup CreateCommandGroup([CallerMemberName] string caller = null)
        {
            var commands = new UndoRedoCommandList();
            // Adds the list as its own entry, or nests it in the top group if that group is still
            // initializing; while paused the list is not recorded at all, yet a CommandGroup
            // wrapping it is still returned.
            Push(commands);
            return new CommandGroup(this, commands);
        }

        public UndoRedoCommandList GetCurrentCommandGroup()
        {
            if (this.undoStack.Count > 0)
            {
                var last = this.undoStack[this.undoStack.Count - 1];
                if (last is UndoRedoCommandList commandList)
                {
                    // Delegates to the list, which decides which of its groups is current.
                    return commandList.GetCurrentCommandGroup();
                }
            }
            return null;
        }

        /// <summary>
        /// A List used as a stack with its top at the end, so Count - 1 is the top and index 0 is
        /// the oldest entry.
        /// </summary>
        class LimitStack : List<IUndoRedoCommand>
        {
            public int Capacity { get; }

            public LimitStack(int capacity)
            {
                Capacity = capacity;
            }
            private bool IsLocked => Count > 0 &&
                this[Count - 1] is UndoRedoCommandList group && group.IsInitializing;

            public void Push(IUndoRedoCommand command)
            {
                if (IsLocked)
                {
                   // Repeats IsLocked's test to get the typed list to add into.
                   if(this[Count - 1] is UndoRedoCommandList list)
                    {
                        list.Add(command);
                    }
                }
                else
                {
                    Add(command);
                }
                // With a capacity of 99, pushing a 100th top-level entry drops entry 0; commands
                // added into a group do not raise Count, so they never cause a removal.
                if (Count > Capacity)
                {
                    this.RemoveAt(0);
                }
            }
            public IUndoRedoCommand Pop()
            {
                // Returns null on an empty stack instead of throwing; Undo and Redo check CanUndo
                // and CanRedo first.
                IUndoRedoCommand result = null;
                if (Count > 0)
                {
                    result = this[Count - 1];
                    this.RemoveAt(Count - 1);
                }
                return result;
            }
        }
    }
}
