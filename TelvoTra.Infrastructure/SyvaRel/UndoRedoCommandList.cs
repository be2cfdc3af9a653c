/*
 * Records undoable edits as commands grouped in nested lists. A list accepts commands only while
 * it is initializing. Add hands a command to the last entry whenever that entry is itself an open
 * list, so nested open groups collect commands at the deepest level. Redo replays entries in order
 * and Undo reverses them, and each then raises OnExecuted, with true for undo. RollbackChanges
 * undoes the innermost open group, and EndCurrentInitGroup closes it. The three leaf commands call
 * a setter with an old or new value, or insert or remove a list item at a fixed index.
 */
namespace SyvaRel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class UndoRedoCommandList : IUndoRedoCommand, IReadOnlyCollection<IUndoRedoCommand>
    {
        private List<IUndoRedoCommand> Commands { get; } = new List<IUndoRedoCommand>();
        
        /// <summary>
        /// A list starts open; EndInitialization closes it, and nothing here reopens it.
        /// </summary>
        public bool IsInitializing { get; private set; } = true;

        public void EndInitialization()
        {
            this.IsInitializing = false;
        }

        public event Action<bool> OnExecuted;

        public void Add(IUndoRedoCommand command)
        {
            if (!this.IsInitializing)
            {
                // A closed list accepts no commands.
                throw new InvalidOperationException();
            }
            if (this.Commands.Count > 0)
            {
                // Only the last entry is checked; if it is a closed group, the command becomes a
                // new entry at this level.
                if (this.Commands[this.Commands.Count - 1] is UndoRedoCommandList cl && cl.IsInitializing)
                {
                    cl.Add(command);
                    return;
                }
            }
            this.Commands.Add(command);
        }

        public void Redo()
        {
            for (int i = 0; i < this.Commands.Count; i++)
            {
                this.Commands[i].Redo();
            }
            this.OnExecuted?.Invoke(false);
        }

        public void Undo()
        {
            // Entries are undone last to first; for example, after a property change and then an
            // insert, undo removes the insert before restoring the property.
            for (int i = this.Commands.Count - 1; i >= 0; i--)
            {
                this.Commands[i].Undo();
            }
            this.OnExecuted?.Invoke(true);
        }

        public IEnumerator<IUndoRedoCommand> GetEnumerator()
        {
            return this.Commands.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int Count => this.Commands.Count;

        /// <summary>
        /// Follows last entries down to the deepest open list. If that chain ends in a closed list,
        /// it falls back to this list when this list is open, otherwise it returns null.
        /// </summary>
        internal UndoRedoCommandList GetCurrentCommandGroup()
        {
            UndoRedoCommandList result = null;
            if (this.Commands.Count > 0)
            {
                if (this.Commands[this.Commands.Count - 1] is UndoRedoCommandList cl)
                {
                    result = cl.GetCurrentCommandGroup();
                }
            }
            if (result != null)
            {
                return result;
            }
            if (this.IsInitializing)
            {
                return this;
            }
            return null;
        }

        internal bool RollbackChanges()
        {
            if (!this.IsInitializing)
            {
                throw new InvalidOperationException();
            }
            var commandGroup = this.Commands.LastOrDefault() as UndoRedoCommandList;
            // Only the innermost open group is undone: the call goes down through the open group
            // at each level, each level removes its own entry once that group reports a full
            // undo, and reports false so the outer groups stay.
            if (commandGroup != null && commandGroup.IsInitializing && commandGroup != this)
            {
                if (commandGroup.RollbackChanges())
                {
                    this.Commands.RemoveAt(this.Commands.Count - 1);
                }
                return false;
            }
            // With no open nested group, the whole list is undone and true is returned. Its
            // entries stay in place, and the list one level up removes this list as a whole.
            this.Undo();
            return true;
        }

        public void EndCurrentInitGroup()
        {
            var commandGroup = this.GetCurrentCommandGroup();
            // Closing goes down to the deepest open group. That group finds itself as the current
            // group and ends its own initialization. With no open nested group, this list closes.
            if (commandGroup != null && commandGroup.IsInitializing && commandGroup != this)
            {
                commandGroup.EndCurrentInitGroup();
            }
            else
            {
                this.EndInitialization();
            }
        }

        public int InnerCommandCount()
        {
            // Counts leaf commands, with each nested list counted as its contents rather than as
            // one entry; for example, [a, [b, c]] gives 2 + (2 − 1) = 3.
            return this.Commands.Count + this.Commands.OfType<UndoRedoCommandList>().Sum(l => l.InnerCommandCount() - 1);
        }
    }

    /// <summary>
    /// The action is a setter; Undo passes it the old value and Redo the new one.
    /// </summary>
    public class PropertyChangeCommand<T> : IUndoRedoCommand
    {
        private Action<T> Action { get; }
        private T UndoArg { get; }
        private T RedoArg { get; }
        public PropertyChangeCommand(Action<T> action, T undoArg, T redoArg)
        {
            this.Action = action;
            this.UndoArg = undoArg;
            this.RedoArg = redoArg;
        }

        public void Undo()
        {
            this.Action.Invoke(this.UndoArg);
        }

        public void Redo()
        {
            this.Action.Invoke(this.RedoArg);
        }

        public override string ToString()
        {
            // A delegate's ToString gives its type name, so this label names the delegate type,
            // not the property.
            return "Property:" + this.Action.ToString();
        }
    }

    /// <summary>
    /// The index is fixed when the command is created, so the list must be in the state just after
    /// the insert for Undo and just before it for Redo.
    /// </summary>
    public class CollectionInsertCommand<T> : IUndoRedoCommand
    {
        private System.Collections.ObjectModel.ObservableCollection<T> list;
        private int index;
        private T data;
        public CollectionInsertCommand(System.Collections.ObjectModel.ObservableCollection<T> list, int index, T data)
        {
            this.list = list;
            this.index = index;
            this.data = data;
        }

        public void Undo()
        {
            this.list.RemoveAt(this.index);
        }

        public void Redo()
        {
            this.list.Insert(this.index, this.data);
        }

        public override string ToString()
        {
            return "Insert:" + this.index;
        }
    }

    /// <summary>
    /// This mirrors the insert command: Undo puts the item back at the same index, which requires
    /// the list to be in the state just after the removal.
    /// </summary>
    public class CollectionRemoveCommand<T> : IUndoRedoCommand
    {
        private System.Collections.ObjectModel.ObservableCollection<T> list;
        private int index;
        private T data;
        public CollectionRemoveCommand(System.Collections.ObjectModel.ObservableCollection<T> list, int index, T data)
        {
            this.list = list;
            this.index = index;
            this.data = data;
        }

        public void Undo()
        {
            this.list.Insert(this.index, this.data);
        }

        public void Redo()
        {
            this.list.RemoveAt(this.index);
        }

        public override string ToString()
        {
            return "Remove:" + this.index;
        }
    }
}
