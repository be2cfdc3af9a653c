/*
 * Gives bindable models a dirty flag and undo/redo recording. Property setters in derived classes
 * pass through SetProperty. When a Rollbacker is set, it applies the value, raises
 * PropertyChanged, marks the model dirty and pushes a command carrying that same wrapped setter
 * with the old and new values. SubscribeObserver hooks a CollectionObserver to an
 * ObservableCollection, so each change marks the owner dirty and is pushed as remove and insert
 * commands in one command group.
 */
using Prism.Mvvm;
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using SyvaRel;

namespace TelvoTra.Infrastructure.Notifications
{
    public class RollbackableModel : BindableBase
    {
        private bool _IsDirty = false;
        [XmlIgnore]
        public bool IsDirty
        {
            get { return _IsDirty; }
            // Uses BindableBase's ref overload, not the undo-aware SetProperty, so changes to the
            // dirty flag are never pushed to the Rollbacker.
            internal set { SetProperty(ref _IsDirty, value); }
        }
        public virtual bool CheckDirty()
        {
            return IsDirty;
        }
        protected void MarkDirty()
        {
            IsDirty = true;
        }
        protected internal virtual void MarkSaved()
        {
            IsDirty = false;
        }
        public virtual void FinishInitialization()
        {
            //！注意！
            //保存済みであることのマーク（MarkSaved()）が初期化時に呼ばれないと整合性が崩れるので
            //継承先でここをオーバーライドした時は"bas.MarkSaved()"の呼び出しを忘れず行うこと
            MarkSaved();
        }


        [XmlIgnore]
        public UndoRedoManager Rollbacker { get; protected set; }

        /// <summary>
        /// Undo/Redoに対応したプロパティのセット
        /// </summary>
        /// <typeparam name="T">プロパティの型</typeparam>
        /// <param name="setter">プロパティのset句を移した値の設定処理</param>
        /// <param name="oldValue">更新前の値</param>
        /// <param name="newValue">更新値(setで渡される値)</param>
        /// <param name="markDirty">IsDirty状態を変更する際にtrue</param>
        /// <param name="caller">プロパティのset処理から自身（SetProperty）を呼び出す際には必ず"nameof(プロパティ名)"を渡す事</param>
        /// <returns></returns>
        /// <example>
        /// public int Sample1
        /// {
        ///     get { return _Sample1; }
        ///     set
        ///     {
        ///         SetProperty(val => { _Sample1 = val; }, _Sample1, value);
        ///     }
        /// }
        /// </example>
        protected virtual bool SetProperty<T>(
            Action<T> setter, T oldValue, T newValue, bool markDirty = true, [CallerMemberName] string caller = null)
        {
            // Uses static Equals, so two nulls match; setting a property to its current value
            // returns false and records nothing.
            var changed = !Equals(oldValue, newValue);

            if (changed)
            {
                if (Rollbacker != null)
                {
                    Action<T> wrapped = (value) =>
                    {
                        setter(value);
                        RaisePropertyChanged(caller);
                        if (markDirty)
                        {
                            MarkDirty();
                        }
                    };

                    wrapped(newValue);

                    // The command holds the wrapped action, not the raw setter, so any value it
                    // applies through that action also raises PropertyChanged and marks the model
                    // dirty.
                    Rollbacker.Push(new PropertyChangeCommand<T>(wrapped, oldValue, newValue));
                }
                else
                {
                    // Without a Rollbacker only the raw setter runs: no PropertyChanged is raised,
                    // and IsDirty is unchanged.
                    setter(newValue);
                }
            }

            return changed;
        }

        protected void SubscribeObserver<T>(System.Collections.ObjectModel.ObservableCollection<T> collection)
        {
            // The observer copies Rollbacker when it is created, so collections subscribed before
            // Rollbacker is assigned only mark the model dirty and record nothing.
            collection.CollectionChanged += new CollectionObserver<T>(this, collection).Handler;
        }

        public class CollectionObserver<T>
        {
            private RollbackableModel Parent { get; }
            private UndoRedoManager Rollbacker { get; }
            private System.Collections.ObjectModel.ObservableCollection<T> Collection { get; }

            public CollectionObserver(RollbackableModel parent, System.Collections.ObjectModel.ObservableCollection<T> collection)
            {
                Parent = parent;
                Rollbacker = parent?.Rollbacker;
                Collection = collection;
            }

            public CollectionObserver(UndoRedoManager rollbacker, System.Collections.ObjectModel.ObservableCollection<T> collection)
            {
                Parent = null;
                Rollbacker = rollbacker;
                Collection = collection;
            }

            public void Handler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                //! Parent may be null
                Parent?.MarkDirty();

                // With no Rollbacker the using receives null, which C# allows; the pushes are
                // skipped and only MarkDirty takes effect.
                using (Rollbacker?.CreateCommandGroup())
                {
                    // Reset returns early, so OldItems and NewItems are not examined.
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                    {
                        foreach (var item in Collection)
                        {
                            Rollbacker?.Push(new CollectionRemoveCommand<T>(Collection, index: 0, data: item));
                        }
                        return;
                    }

                    // A Replace or a Move carries both old and new items, so it records removals
                    // followed by inserts, as the collection made them; undo then takes the new
                    // items out before it puts the old ones back.
                    if (e.OldItems != null)
                    {
                        // Removals are pushed from the last old item to the first with falling
                        // indices: OldStartingIndex 2 with two old items gives removals at 3, then
                        // 2.
                        int index = e.OldStartingIndex + e.OldItems.Count - 1;
                        for (int i = e.OldItems.Count - 1; i >= 0; i--)
                        {
                            T item = (T)e.OldItems[i];
                            Rollbacker?.Push(new CollectionRemoveCommand<T>(Collection, index, item));
                            index--;
                        }
                    }

                    if (e.NewItems != null)
                    {
                        // Inserts are pushed in order with rising indices: NewStartingIndex 5 with
                        // two items gives 5, then 6.
                        int index = e.NewStartingIndex;
                        foreach (T item in e.NewItems)
                        {
                            Rollbacker?.Push(new CollectionInsertCommand<T>(Collection, index, item));
                            index++;
                        }
                    }
                }
            }
        }
    }

}
