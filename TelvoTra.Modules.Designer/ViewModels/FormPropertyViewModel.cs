/*
 * Shows and edits the properties of one or more selected forms. Selection events refill the Forms
 * collection, raise OnFormSelected and bind the Form multi-binding object to the selected forms
 * and to the first form's rollbacker. Changes to Forms also keep Form.AssociatedObjects in step
 * through FormCollectionChanged. Property writes through Form are bracketed by SourceUpdating and
 * SourceUpdated, which open and close an undo command group on a stack. The internal methods
 * publish ControlUpdateEvent, plus group or resize events, after edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Unity;
using Prism.Mvvm;
using Prism.Events;
using Prism.Regions;
using TelvoTra.Infrastructure.Models;
using SyvaRel;
using static SyvaRel.UndoRedoManager;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Modules.Designer.ViewModels
{
    public class FormPropertyViewModel : BindableBase
    {
        #region Public & Internal Members
        /// <summary>
        /// 表示するフォームリストを取得／設定します。
        /// </summary>
        public ObservableCollection<FormModel> Forms
        {
            get { return _Forms; }
            set
            {
                if (_Forms != null)
                {
                    // The handler is removed from the old collection so a replaced collection no
                    // longer drives Form.
                    _Forms.CollectionChanged -= FormCollectionChanged;
                }
                SetProperty(ref this._Forms, value);
                if (_Forms != null)
                {
                    // Removing before adding keeps exactly one subscription even when the same
                    // collection is assigned again and SetProperty leaves the field unchanged.
                    _Forms.CollectionChanged -= FormCollectionChanged;
                    _Forms.CollectionChanged += FormCollectionChanged;
                }
            }
        }

        /// <summary>
        /// 表示するフォームリスト(バインディング用)を取得／設定します。
        /// </summary>
        public MultiBindingObject<FormModel> Form
        {
            get { return _Form; }
            set { SetProperty(ref this._Form, value); }
        }
        #endregion

        #region Private Fields
        private IEventAggregator _ea;
        private IRegionManager _rm;
        private ObservableCollection<FormModel> _Forms = new ObservableCollection<FormModel>();
        private MultiBindingObject<FormModel> _Form = new MultiBindingObject<FormModel>();
        #endregion
        #region Enums
        #endregion

        #region Events
        public event Action<ProjectInfo, IEnumerable<FormModel>> OnFormSelected;
        #endregion

        #region Constructor/Destructor
        public FormPropertyViewModel(IRegionManager rm, IEventAggregator ea)
        {
            //コンストラクタ
            _ea = ea;
            _rm = rm;

            Form.ValueUpdating += SourceUpdating;
            Form.ValueUpdated += SourceUpdated;

            //フォーム選択変更された
            _ea.GetEvent<FormSelectedEvent>().Subscribe(form =>
            {
                // Clear raises a Reset, which sets AssociatedObjects to null, and the add that
                // follows sets it to the current forms; the next assignment sets it once more.
                Forms.Clear();
                Forms.Add(form);
                OnFormSelected?.Invoke(form.Form.Value.ParentProject, Forms);

                this.Form.AssociatedObjects = new[] { form };
                this.Form.Rollbacker = form.Form.Value.Rollbacker;
            });

            //フォーム選択変更された
            _ea.GetEvent<MultipleFormsSelectedEvent>().Subscribe(forms =>
            {
                Forms.Clear();
                Forms.AddRange(forms);
                // The null-conditional chain passes a null project when the selection is empty,
                // but First at the rollbacker assignment below throws in that case.
                OnFormSelected?.Invoke(forms.FirstOrDefault()?.Form?.Value?.ParentProject, Forms);

                this.Form.AssociatedObjects = forms.ToArray();
                // The first form's rollbacker serves every selected form, so the whole multi-form
                // edit is recorded in one rollbacker.
                this.Form.Rollbacker = forms.First().Form.Value.Rollbacker;
            });

            _Forms.CollectionChanged += FormCollectionChanged;
        }
        #endregion

        #region EventHandlers

        private void FormCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset, which Clear raises, detaches the binding; any other change rebinds to a
            // snapshot array of the whole collection.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                this.Form.AssociatedObjects = null;
            }
            else
            {
                this.Form.AssociatedObjects = this.Forms.ToArray();
            }
        }
        #endregion

        #region Public Methods
        #endregion

        #region Internal Methods
        internal void GroupNameUpdated(string newValue)
        {
            // A null name is ignored; otherwise the refresh is published before the
            // GroupUpdatedEvent that carries the new name.
            if (newValue != null)
            {
                SourceUpdated();
                _ea.GetEvent<GroupUpdatedEvent>().Publish(newValue);
            }
        }

        internal void FormSizeUpdated()
        {
            // Thumbnails are rebuilt before any event is published, so subscribers to
            // FormResizeEvent see the new sizes.
            foreach (var form in this.Forms)
            {
                form.UpdateThumbnail();
            }
            SourceUpdated();
            _ea.GetEvent<FormResizeEvent>().Publish();
        }

        internal void SourceUpdated()
        {
            _ea.GetEvent<ControlUpdateEvent>().Publish();
        }


        /// <summary>
        /// グラデーション等に含まれるCOLORREFの要素が編集されました。
        /// </summary>
        /// <param name="assigner"></param>
        internal void GradatableColorUpdated(Action<FormInfo.FormLayout, FormInfo.BRUSH_DIRECTION> assigner)
        {
            if (Forms.Any())
            {
                // One group on the first form's rollbacker holds the colour edits for all selected
                // forms; with no forms nothing is done.
                using (var group = this.Forms.First().Form.Value.Rollbacker.CreateCommandGroup(MethodBase.GetCurrentMethod().Name))
                {
                    foreach (var form in this.Forms)
                    {
                        // Forms without an active layout are skipped and left unchanged.
                        if (form.Form.Value.ActiveLayout != null)
                        {
                            assigner.Invoke(form.Form.Value.ActiveLayout, FormInfo.BRUSH_DIRECTION.NONE);
                        }
                    }
                    group.Commands.OnExecuted += _ =>
                    {
                        _ea.GetEvent<ControlUpdateEvent>().Publish();
                    };
                }
                this.SourceUpdated();
            }
        }

        #endregion

        #region Private Methods
        private void SourceUpdating(MultiBindingObjectBase sender, string name)
        {
            // Requires at least one form in Forms; the group is opened on the first form's
            // rollbacker and stays open on the stack until SourceUpdated disposes it.
            var group = Forms.First().Form.Value.Rollbacker.CreateCommandGroup(MethodBase.GetCurrentMethod().Name);
            group.Commands.OnExecuted += _ =>
            {
                SourceUpdated();
            };
            Groups.Push(group);
        }

        private void SourceUpdated(MultiBindingObjectBase sender, string name)
        {
            Groups.Pop().Dispose();
            SourceUpdated();
        }
        private Stack<CommandGroup> Groups { get; } = new Stack<CommandGroup>();
        #endregion
    }
}
