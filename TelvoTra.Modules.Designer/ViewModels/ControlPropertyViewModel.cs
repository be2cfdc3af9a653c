/*
 * Shows and edits the properties of whichever controls the designer has selected, for one control
 * or several at once. Selection events from the event aggregator replace the Controls collection,
 * set the owning Form and point the Control and Layout multi-binding objects at the selected
 * items, with the form's rollbacker. Each property write through those objects opens an undo
 * command group in SourceUpdating and closes it in SourceUpdated. Edits publish ControlUpdateEvent
 * so other views refresh. The key-to-label dictionaries and EmptyElements give fixed choices for
 * fonts, weekdays, image fits and an empty parent entry.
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
using SyvaRel;
using static SyvaRel.UndoRedoManager;
using TelvoTra.Infrastructure.Models;
using TelvoTra.Infrastructure.Helpers;

namespace TelvoTra.Modules.Designer.ViewModels
{
    public class ControlPropertyViewModel : BindableBase
    {
        #region Public & Internal Members
        /// <summary>
        /// 親物故（レイアウト）の候補リスト
        /// </summary>
        public List<EmptyEntry> EmptyElements { get; } = new List<EmptyEntry>() {
            new EmptyEntry()
        };

        /// <summary>
        /// 表示する親フォームを取得／設定します。
        /// </summary>
        public FormInfo Form
        {
            get { return _Form; }
            set { SetProperty(ref this._Form, value); }
        }

        /// <summary>
        /// 選択したコントロールのレイアウトを取得／設定します。
        /// </summary>
        public MultiBindingObject<FormInfo.ControlLayout> Layout
        {
            get { return _Layout; }
            set { SetProperty(ref this._Layout, value); }
        }

        /// <summary>
        /// 選択したコントロールを取得／設定します。
        /// </summary>
        public MultiBindingObject<FormInfo.UniControl> Control
        {
            get { return _Control; }
            set { SetProperty(ref this._Control, value); }
        }

        /// <summary>
        /// 選択したコントロールのレイアウトを取得／設定します。
        /// </summary>
        public ObservableCollection<FormInfo.GroupSelection.SelectedLayout> Controls
        {
            get { return _Controls; }
            set { SetProperty(ref this._Controls, value); }
        }

        /// <summary>
        /// 設置できるフォント名の候補リスト
        /// </summary>
        public Dictionary<byte, string> FontNames { get; } = new Dictionary<byte, string>()
        {
            { 0, "源ノ角ゴシック" },
            { 1, "源ノ明朝" }
        };

        /// <summary>
        /// 設置できる曜日の候補リスト
        /// </summary>
        public Dictionary<byte, string> Weekdays { get; } = new Dictionary<byte, string>()
        {
            { 0, "日" },
            { 1, "月" },
            { 2, "火" },
            { 3, "水" },
            { 4, "木" },
            { 5, "金" },
            { 6, "土" }
        };

        /// <summary>
        /// 設置できる画像フィットの候補リスト
        /// </summary>
        public Dictionary<UNIFIT, string> ImageFitTypes { get; } = new Dictionary<UNIFIT, string>()
        {
            { UNIFIT.NONE, "フィットしない" },
            { UNIFIT.ASPECT_FIT, "内接フィット" },
            { UNIFIT.ASPECT_FILL, "外接フィット" },
            { UNIFIT.FILL, "縦横フィット" }
        };
        #endregion

        #region Private Fields
        private IEventAggregator _ea;
        private IRegionManager _rm;
        private FormInfo _Form;
        private MultiBindingObject<FormInfo.ControlLayout> _Layout = new MultiBindingObject<FormInfo.ControlLayout>();
        private MultiBindingObject<FormInfo.UniControl> _Control = new MultiBindingObject<FormInfo.UniControl>();
        private ObservableCollection<FormInfo.GroupSelection.SelectedLayout> _Controls = new ObservableCollection<FormInfo.GroupSelection.SelectedLayout>();
        /// <summary>
        /// Each entry is a command group opened by SourceUpdating that is still waiting for
        /// SourceUpdated; a stack lets nested value updates close in the reverse order of opening.
        /// </summary>
        private Stack<CommandGroup> Groups { get; } = new Stack<CommandGroup>();
        #endregion

        #region Enums
        #endregion

        #region Events
        /// <summary>
        /// Raised by both selection handlers after Controls has been refilled, with the owning form
        /// and that same collection.
        /// </summary>
        public event Action<FormInfo, IEnumerable<FormInfo.GroupSelection.SelectedLayout>> OnControlsSelected;
        #endregion

        #region Constructor/Destructor
        public ControlPropertyViewModel(IRegionManager rm, IEventAggregator ea)
        {
            //コンストラクタ
            _ea = ea;
            _rm = rm;

            // Every write through Control or Layout is bracketed by these handlers, so a value
            // applied to many selected objects lands in a single command group.
            Control.ValueUpdating += SourceUpdating;
            Layout.ValueUpdating += SourceUpdating;
            Control.ValueUpdated += SourceUpdated;
            Layout.ValueUpdated += SourceUpdated;

            //コントロールが選択された
            _ea.GetEvent<ControlSelectedEvent>().Subscribe(tpl =>
            {
                // For a single selection the form comes from the tuple's first item and Controls
                // is replaced by the one selected item.
                Form = tpl.Item1.Form.Value;
                this.Controls.Clear();
                this.Controls.Add(tpl.Item2);
                this.OnControlsSelected?.Invoke(tpl.Item1.Form.Value, Controls);

                // Form is assigned first because the rollbacker is read from the newly selected
                // Form.
                Control.AssociatedObjects = new[] { tpl.Item2.Control };
                Control.Rollbacker = Form.Rollbacker;
                Layout.AssociatedObjects = new[] { tpl.Item2.Layout };
                Layout.Rollbacker = Form.Rollbacker;
            });

            //複数コントロールが選択された
            _ea.GetEvent<MultipleControlsSelectedEvent>().Subscribe(controls =>
            {
                // The form is taken from the first selected control, so the selection is treated
                // as belonging to one form; an empty sequence makes First throw.
                Form = controls.First().Control.ParentForm;
                this.Controls.Clear();
                this.Controls.AddRange(controls);
                this.OnControlsSelected?.Invoke(Form, Controls);

                // Both arrays are built from the same sequence in the same order, so index i in
                // Control and Layout refers to the same selected item.
                Control.AssociatedObjects = controls.Select(c => c.Control).ToArray();
                Control.Rollbacker = Form.Rollbacker;
                Layout.AssociatedObjects = controls.Select(c => c.Layout).ToArray();
                Layout.Rollbacker = Form.Rollbacker;
            });
        }

        #endregion

        #region EventHandlers
        #endregion

        #region Public Methods
        #endregion

        #region Internal Methods
        internal void ControlUpdated()
        {
            _ea.GetEvent<ControlUpdateEvent>().Publish();
        }

        /// <summary>
        /// COLORREFの要素を修正しました。
        /// </summary>
        /// <param name="assigner"></param>
        internal void GradatableColorUpdated(Action<FormInfo.ControlLayout, FormInfo.BRUSH_DIRECTION> assigner)
        {
            if (this.Form != null)
            {
                // The group is named after the current method through reflection, so here it is
                // "GradatableColorUpdated".
                using (var group = this.Form.Rollbacker.CreateCommandGroup(MethodBase.GetCurrentMethod().Name))
                {
                    foreach (var con in this.Controls)
                    {
                        // NONE is passed for every layout; the assigner decides what it writes
                        // into each layout.
                        assigner.Invoke(con.Layout, FormInfo.BRUSH_DIRECTION.NONE);
                    }
                    // Attached to the group so the view refreshes again whenever its commands are
                    // executed later; the call after the block covers the edit just made.
                    group.Commands.OnExecuted += i =>
                    {
                        _ea.GetEvent<ControlUpdateEvent>().Publish();
                    };
                }
                // This runs after the using block has disposed the group, so the refresh follows
                // the closed group.
                this.ControlUpdated();
            }
        }
        #endregion

        #region Private Methods
        private void SourceUpdating(MultiBindingObjectBase sender, string name)
        {
            // Relies on Form having been set by a selection event; before any selection Form is
            // null here.
            var group = this.Form.Rollbacker.CreateCommandGroup(MethodBase.GetCurrentMethod().Name);
            group.Commands.OnExecuted += _ =>
            {
                ControlUpdated();
            };
            // The group is pushed rather than disposed so it stays open while the value is written
            // to each associated object.
            Groups.Push(group);
        }

        private void SourceUpdated(MultiBindingObjectBase sender, string name)
        {
            // Pops the group pushed by the matching SourceUpdating; an Updated without an earlier
            // Updating would hit an empty stack and throw InvalidOperationException.
            Groups.Pop().Dispose();
            ControlUpdated();
        }
        #endregion

        #region Nested Types
        public class DummyEntry
        {
            public string Name { get; set; }
            public long UniId { get; set; }
        }

        public class EmptyEntry
        {
            /// <summary>
            /// The placeholder carries the label "（指定なし）" and UniId 0 and is the single item in
            /// EmptyElements.
            /// </summary>
            public DummyEntry Value { get; set; } = new DummyEntry() { Name = "（指定なし）", UniId = 0 };
        }
        #endregion
    }
}
