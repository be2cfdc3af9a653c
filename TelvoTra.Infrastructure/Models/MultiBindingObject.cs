/*
 * Presents an array of objects as one bindable object. The string indexer reads or writes a
 * property path on all of them through one cached helper per object and path. Replacing the array
 * rebuilds the cached helpers. Failed writes become "Item[]" errors reported through
 * INotifyDataErrorInfo, and the next successful write or change notification clears them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyvaRel;
using System.Windows;

namespace TelvoTra.Infrastructure.Models
{
    public class MultiBindingObject<T> : MultiBindingObjectBase, INotifyDataErrorInfo
    {
        private T[] _AssociatedObjects;

        public UndoRedoManager Rollbacker { get; set; }

        #region IBindingObject
        /// <summary>
        /// Helpers for every cached path are rebuilt with notification off; the finally block turns
        /// it back on and raises one change, which also clears "Item[]" errors.
        /// </summary>
        public T[] AssociatedObjects { get => this._AssociatedObjects; set {
                try
                {
                    NotifyPropertyChangedEnabled = false;
                    this._AssociatedObjects = value;
                    foreach (var path in this.Listeners.Keys)
                        Listeners[path] = this.GenerateBindingHelpers(path);
                }
                finally
                {
                    NotifyPropertyChangedEnabled = true;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Null, not an empty array, means no objects are set.
        /// </summary>
        private BindingHelper[] GenerateBindingHelpers(string path)
        {
            if (this.AssociatedObjects == null)
                return null;
            return this.AssociatedObjects.Select(obj => new BindingHelper(obj, path, this))?.ToArray();
        }
        public void Register(string path)
        {
            this.Listeners[path] = this.GenerateBindingHelpers(path);
        }
        public object this[string path] { get
            {
                // Helpers are created with notification off, and afterwards the earlier flag is
                // restored rather than forced on.
                var Notify = NotifyPropertyChangedEnabled;
                NotifyPropertyChangedEnabled = false;
                var helper = this.Listeners.GetOrAdd(path, _ => GenerateBindingHelpers(path));
                NotifyPropertyChangedEnabled = Notify;
                if (helper == null)
                    return DependencyProperty.UnsetValue;
                // Three objects each holding 5 give a one-entry set, so 5 is returned; differing
                // values, or an empty object array, give MultipleValue.
                HashSet<object> values = new HashSet<object>(helper.Select(h => h.GetValue()));
                if (values.Count == 1)
                    return values.First();
                return MultipleValue;
            }
            set
            {
                var helper = this.Listeners.GetOrAdd(path, _ => GenerateBindingHelpers(path));
                // The marker values are never written back, so echoing a mixed display changes
                // nothing.
                if (helper == null || value == DependencyProperty.UnsetValue || value == MultipleValue)
                    return;
                ValueUpdating?.Invoke(this, path);
                // Set to true when the "Item[]" error list changed: a success clears old errors
                // and a failure adds one.
                var Error = false;
                try
                {
                    foreach (var h in helper)
                        h.SetValue(value);
                    Error |= this.ResetError("Item[]");
                }
                catch
                {
                    // Any exception adds one error with an empty message; helpers set before the
                    // failing one keep the new value.
                    Error |= this.AddError("Item[]", String.Empty);
                }
                ValueUpdated?.Invoke(this, path);
                if (Error)
                    this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("Item[]"));
                // Raised after every write attempt, whether it failed or not.
                this.RaisePropertyChanged("Item[]");
            }
        }

        public event Action<MultiBindingObjectBase, string> ValueUpdated;
        public event Action<MultiBindingObjectBase, string> ValueUpdating;
        #endregion

        #region INotifyDataErrorInfo

        public bool HasErrors => this.GetErrorMessages(null).Any();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            return this.GetErrorMessages(propertyName);
        }

        private IEnumerable<string> GetErrorMessages(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
                return this.Errors.SelectMany(kv => kv.Value);
            // Querying a named property creates an empty entry for it.
            return this.Errors.GetOrAdd(propertyName, _ => new List<string>());
        }

        private bool AddError(string propertyName, string message)
        {
            this.Errors.GetOrAdd(propertyName, _ => new List<string>()).Add(message);
            return true;
        }

        private bool ResetError(string propertyName)
        {
            var list = this.Errors.GetOrAdd(propertyName, _ => new List<string>());
            // True only if errors existed, so ErrorsChanged fires only on a real change.
            var flag = list.Count != 0;
            list.Clear();
            return flag;
        }

        protected override void NotifyPropertyChanged(string path=null)
        {
            base.NotifyPropertyChanged(path);
            if(this.ResetError("Item[]"))
                this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("Item[]"));
        }
        #endregion

        #region Private Field
        /// <summary>
        /// Maps each path to one helper per associated object, or to null while no objects are set.
        /// </summary>
        private ConcurrentDictionary<string, BindingHelper[]> Listeners { get; } = new ConcurrentDictionary<string, BindingHelper[]>();

        private ConcurrentDictionary<string, List<string>> Errors { get; } = new ConcurrentDictionary<string, List<string>>();
        #endregion
    }
}
