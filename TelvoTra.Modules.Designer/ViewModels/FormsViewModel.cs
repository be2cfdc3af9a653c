/*
 * Keeps the designer's list of forms in step with the current project's form files. The project
 * comes first from the form list region's context and later from UniProjectEvent, and SetupForms
 * rebuilds Forms from its FormFiles each time. Create, move, clone and delete edit FormFiles and
 * Forms at the same index inside one rollback command group. Each group's OnExecuted handler
 * rebuilds Forms from FormFiles after undo or redo. Selection changes navigate the property region
 * and publish the matching event from the navigation callback; Groups is derived from Forms on
 * every read.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows;
using TelvoTra.Modules.Designer.Views;
using System.Dynamic;
using System.Collections.Concurrent;
using Microsoft.Win32;
using System.IO;
using System.Text.RegularExpressions;
using SyvaRel;
using TelvoTra.Infrastructure.Services;

namespace TelvoTra.Modules.Designer.ViewModels
{
    public class FormsViewModel : BindableBase
    {
        IEventAggregator _ea;
        IRegionManager _rm;
        ObservableCollection<FormModel> _Forms = null;
        /// <summary>
        /// Created anew for each collection assigned to Forms and bound to the rollbacker of the
        /// project current at that moment; it is detached together with OnFormsChanged when the
        /// collection is replaced.
        /// </summary>
        RollbackableModel.CollectionObserver<FormModel> FormsObserver = null;
        ProjectFile _Project = null;
        /// <summary>
        /// Starts as the default pair, whose key and value are both null.
        /// </summary>
        KeyValuePair<string, string> _SelectedGroup = new KeyValuePair<string, string>();

        public string TabTitle
        {
            get
            {
                return "Forms";
            }
        }
        public IInteractionRequest Request
        {
            get
            {
                return AlertRequest;
            }
        }

        public ObservableCollection<FormModel> Forms
        {
            get
            {
                return _Forms;
            }
            set
            {
                // The old collection is unhooked first, so it no longer refreshes Groups or
                // records rollback entries; FormsObserver is always set together with a non-null
                // collection, so it exists here.
                if (_Forms != null)
                {
                    _Forms.CollectionChanged -= OnFormsChanged;
                    _Forms.CollectionChanged -= FormsObserver.Handler;
                }

                SetProperty(ref _Forms, value);
                // Raised even when SetProperty saw the same reference, because the group list
                // depends on the collection's contents.
                RaisePropertyChanged(nameof(Groups));

                if (value != null)
                {
                    // With no project or no Value, the observer gets a null rollbacker.
                    FormsObserver = new RollbackableModel.CollectionObserver<FormModel>(_Project?.Value?.Rollbacker, value);
                    value.CollectionChanged += OnFormsChanged;
                    value.CollectionChanged += FormsObserver.Handler;
                }
            }
        }
        void OnFormsChanged(object sender, Object eventArgs)
        {
            RaisePropertyChanged(nameof(Groups));
        }

        public IEnumerable<KeyValuePair<string, string>> Groups
        {
            get
            {
                // Group names of all forms plus a null entry are de-duplicated and sorted, and
                // null and empty sort first. For group names "B", "", "A", "A" the result is
                // (null, "（未選択）"), ("", "（グループなし）"), ("A","A"), ("B","B"); with no forms only the
                // null entry remains.
                return (Forms?.Select(f => f.Form.Value.GroupName) ?? Enumerable.Empty<string>())
                    .Concat(new string[] { null })
                    .Distinct()
                    .OrderBy(g => g)
                    .Select(g => new { g = g, displayName = g == null ? "（未選択）" : string.IsNullOrEmpty(g) ? "（グループなし）" : g })
                    .Select(c => new KeyValuePair<string, string>(c.g, c.displayName));
            }
        }


        public InteractionRequest<Confirmation> AlertRequest { get; } = new InteractionRequest<Confirmation>();

        /// <summary>
        /// Matches the last run of digits that has only non-digits after it up to the end, e.g.
        /// "12" in "Form12.uff"; a string without digits does not match.
        /// </summary>
        Regex FormPattern { get; } = new Regex(@"(\d+)(?=[^\d]*$)");


        public FormsViewModel(IRegionManager rm, IEventAggregator ea)
        {
            _ea = ea;
            _rm = rm;

            // _Forms is still null in the constructor, so this always runs; if the region context
            // is not a ProjectFile, null is passed and Forms becomes an empty collection.
            if (_Forms == null)
            {
                // 最初の１回（下記でのSetup）
                ProjectReceived(_rm.Regions[Views.Designer.FormListRegion].Context as ProjectFile);
            }

            _ea.GetEvent<UniProjectEvent>()
                .Subscribe(
                    (file) => this.ProjectReceived(file)
                );

            _ea.GetEvent<GroupUpdatedEvent>().Subscribe(GroupUpdated);
        }

        public KeyValuePair<string, string> SelectedGroup
        {
            get => this._SelectedGroup;
            set => SetProperty(ref this._SelectedGroup, value);
        }

        void GroupUpdated(string groupName)
        {
            // The labels are the ones built in Groups, so the pair matches its entry there.
            var displayName = groupName == null ? "（未選択）" : (string.IsNullOrEmpty(groupName) ? "（グループなし）" : groupName);
            SelectedGroup = new KeyValuePair<string, string>(groupName, displayName);
            // Makes bound group lists re-read Groups after the selection has been set.
            RaisePropertyChanged(nameof(Groups));

        }

        void ProjectReceived(ProjectFile project)
        {
            // _Project must be set before SetupForms, because the Forms setter reads its
            // Rollbacker for the new observer.
            _Project = project;
            SetupForms(project);
        }

        void SetupForms(ProjectFile project)
        {
            // A null project, Value or FormFiles yields an empty collection; a new collection is
            // always assigned, so the setter always rewires its handlers.
            var forms = project?.Value?.FormFiles?.Select(f => FormModel.GetInstance(f));
            Forms = new ObservableCollection<FormModel>(forms ?? Enumerable.Empty<FormModel>());
        }

        internal void OnFormSelected(FormModel form)
        {
            if (form == null)
            {
                // The event is published from the navigation callback, after the region has been
                // asked to show the target view; a null form clears the panel and publishes the
                // project instead.
                _rm.RequestNavigate("PropertyListRegion", new Uri("EmptyView", UriKind.Relative), (nr) => {
                    _ea.GetEvent<ProjectSelectedEvent>().Publish(_Project);
                });
            }
            else
            {
                _rm.RequestNavigate("PropertyListRegion", new Uri("FormPropertyView", UriKind.Relative), (nr) =>
                {
                    _ea.GetEvent<FormSelectedEvent>().Publish(form);
                });
            }
        }

        internal void OnFormsSelected(IEnumerable<FormModel> forms)
        {
            _rm.RequestNavigate("PropertyListRegion", new Uri("FormPropertyView", UriKind.Relative), (nr) =>
            {
                _ea.GetEvent<MultipleFormsSelectedEvent>().Publish(forms);
            });
        }

        internal void MoveFormsAt(HashSet<long> sources, FormModel dstForm, int offset, bool clone)
        {
            // A null target means append; otherwise the index is the target's position plus
            // offset. E.g. with 5 forms, target at 2 and offset 1 gives 3. Count itself is allowed
            // as an append position, and a target not in Forms gives IndexOf -1, so offset 0 is
            // rejected.
            int dstIndex = (dstForm == null ? Forms.Count : Forms.IndexOf(dstForm) + offset);
            if (dstIndex < 0 || Forms.Count < dstIndex)
            {
                return;
            }
            MoveFormsAt(sources, dstIndex, clone);
        }

        private void MoveFormsAt(HashSet<long> sources, int dstIndex, bool clone)
        {
            using (var group = _Project.Value.Rollbacker.CreateCommandGroup("MoveFormsAt"))
            {
                // Undo and redo change FormFiles only, so the list is rebuilt from it, as after a
                // create.
                group.Commands.OnExecuted += (isUndo) => SetupForms(_Project);
                // Pairs of index and form in list order; the indices serve for both Forms and
                // FormFiles, which must hold the same order.
                var moving = new List<(int,FormModel)>();

                int index = 0;
                foreach (var form in Forms)
                {
                    var id = form.Form.Value.UniId;
                    if (sources.Contains(id))
                    {
                        moving.Add((index, form));
                    }
                    index++;
                }

                if (clone)
                {
                    // Clones keep the original list order and are inserted at rising positions, so
                    // the originals stay in place and the copies appear as a block at the target.
                    // Each is added and written, as a new form is, before the next is named and
                    // given a file, so no two share either.
                    foreach (var arg in moving)
                    {
                        var (oldIndex, fm) = CloneForm(arg);
                        _Project.Value.FormFiles.Insert(dstIndex, fm.Form);
                        fm.Form.SaveXml();
                        Forms.Insert(dstIndex, fm);
                        dstIndex++;

                    }
                }
                else
                {
                    // Removing from the highest index down keeps the lower stored indices valid,
                    // and each removal in front of the target moves it one back. E.g. A B C D E
                    // with B(1) and D(3) moved to 4: removing D gives 3, removing B gives 2.
                    moving.Reverse();
                    foreach( var arg in moving)
                    {
                        var (oldIndex, fm) = arg;
                        _Project.Value.FormFiles.RemoveAt(oldIndex);
                        Forms.RemoveAt(oldIndex);
                        if (oldIndex < dstIndex)
                        {
                            dstIndex--;
                        }
                    }
                    // The list is still reversed, so inserting each form at the same index
                    // restores their order: in the example, D then B go in at 2, giving A C B D E.
                    foreach (var arg in moving)
                    {
                        var (oldIndex, fm) = arg;
                        // When the target is the end, the first form is appended and the next one
                        // lands before it by Insert. E.g. moving B and D to 5 gives A C E D, then
                        // B at 3, A C E B D.
                        if (dstIndex >= _Project.Value.FormFiles.Count)
                        {
                            _Project.Value.FormFiles.Add(fm.Form);
                            Forms.Add(fm);
                        }
                        else
                        {
                            _Project.Value.FormFiles.Insert(dstIndex, fm.Form);
                            Forms.Insert(dstIndex, fm);
                        }
                    }

                }
            }
        }

        (int, FormModel) CloneForm((int oldIndex, FormModel fm) arg)
        {
            var (oldIndex, form) = arg;

            // Holds the source form's file path, not an index.
            var editIndex = form.Form.Path;

            // 新しい番号（Form.Path）を作る。
            // Formと同じ番号がない場合は、末尾に１を付ける
            // 同じ番号があれば、あまり被らないところで使われていない番号に付け替える
            int i = 1;
            string editFilePath;
            while (true)
            {
                // The last digit run is replaced by the counter, so "Form3.uff" is tried as
                // "Form1.uff", "Form2.uff" and so on; a path without digits gets the counter
                // appended, e.g. "Main.uff1".
                if( FormPattern.IsMatch(editIndex) )
                {
                    editFilePath = FormPattern.Replace(editIndex, m => i.ToString());
                }
                else
                {
                    editFilePath = editIndex + i;
                }
                var fileService = form.Form.FileOperationService;
                var editFullPath = Util.GetFullPath(form.Form.BasePath, editFilePath);
                // A candidate is free only if neither a file nor a directory exists at it under
                // the form's base path; the loop does not stop until one is found.
                if (!fileService.IsFile(editFullPath) && !fileService.IsDirectory(editFullPath))
                {
                    break;
                }
                i++;
            }

            // The copy is marked Loaded with a cloned Value, so it is taken as already in memory
            // and is written by the caller.
            var backup = new FormFile();
            backup.BasePath = form.Form.BasePath;
            backup.FileOperationService = form.Form.FileOperationService;
            backup.LoadStatus = FormFile.Status.Loaded;
            backup.Path = editFilePath;
            backup.Value = form.Form.Value.Clone();

            // A new name derived from the clone's name is set before FinishInitialization; the
            // original index is returned unchanged.
            backup.Value.Name = _Project.Value.GenerateNewFormName(backup.Value.Name);
            backup.Value.FinishInitialization();
            return (oldIndex, FormModel.GetInstance(backup));
        }

        internal FormModel CreateFormAt(FormModel dstForm, int offset, string groupName)
        {
            int dstIndex = (dstForm == null ? Forms.Count : Forms.IndexOf(dstForm) + offset);
            if (dstIndex < 0 || Forms.Count < dstIndex)
            {
                return null;
            }

            return CreateFormAt(dstIndex, groupName);
        }

        private FormModel CreateFormAt(int position, string groupName)
        {
            // The clone and move code uses the rollbacker without null checks; here Value and
            // Rollbacker are checked with ?., but group.Commands below is still used.
            using (var group = _Project.Value?.Rollbacker?.CreateCommandGroup("CreateFormAt"))
            {
                int i = 1;
                while (true)
                {
                    // Tries FormDesigner1.uff, FormDesigner2.uff and so on, and takes the first
                    // name with no file or directory at that path.
                    var makePath = Util.GetFullPath(_Project.BasePath, string.Format("FormDesigner{0}.uff", i));
                    if (!_Project.FileOperationService.IsFile(makePath) && !_Project.FileOperationService.IsDirectory(makePath))
                    {
                        break;
                    }
                    i++;
                }
                var backup = new FormFile()
                {
                    BasePath = _Project.BasePath,
                    FileOperationService = _Project.FileOperationService,
                    LoadStatus = FormFile.Status.Loaded,
                    Path = string.Format("FormDesigner{0}.uff", i),
                    Value = new FormInfo()
                };
                backup.Value.SetupParent(_Project.Value);
                backup.Value.LayoutList.Add(new FormInfo.FormLayout());
                // Layoutはフォームレイアウトだが、一つしか使わないのでActiveを設定しておく。
                backup.Value.ActiveLayout = backup.Value.LayoutList.First();
                backup.Value.ActiveLayout.SetupParent(backup.Value);

                // A null group becomes empty, which Groups shows as "（グループなし）".
                backup.Value.GroupName = groupName ?? string.Empty;

                // Name = Path は FinishInit で設定されるが、Path が変更される可能性を排除できないし
                // そもそも途中の段階でユニークネスを保証したいので、予約する。
                backup.Value.Name = _Project.Value.GenerateNewFormName(null);

                backup.Value.FinishInitialization();

                // The same position is used for FormFiles and Forms, so both lists keep the same
                // order.
                _Project.Value.FormFiles.Insert(position, backup);

                // とりあえず保存して、これをもとにFormModel化して、その実体を表示する。
                backup.SaveXml();

                var newForm = FormModel.GetInstance(backup);
                Forms.Insert(position, newForm);

                // The handler is registered after the edits, within the same group.
                group.Commands.OnExecuted += (isUndo) => {
                    SetupForms(_Project);
                };
                return newForm;
            }
        }
        internal void DeleteForms(IEnumerable<FormModel> forms)
        {
            var targets = forms.ToList();//熟考時にSelectedでとれなくなるので固める
            // Nothing is asked or removed for an empty selection.
            if (targets.Count == 0) { return; }
            string msg;
            if (targets.Count == 1)
            {
                var name = targets.First().Form.Value.Name;
                msg = (string.IsNullOrEmpty(name) ? "名前のないフォーム" : name) + " を削除しますか？";
            }
            else
            {
                msg = string.Format("これら {0} 個のフォームを削除しますか？", targets.Count);
            }
            // The dialog is shown through AlertRequest, which Request exposes to the view; nothing
            // changes unless it is confirmed.
            AlertRequest.Raise(new Confirmation() { Title = "フォームの削除", Content = msg }, (cr) =>
            {
                if (!cr.Confirmed)
                {
                    return;
                }
                using (var group = _Project.Value?.Rollbacker?.CreateCommandGroup("DeleteForms"))
                {
                    foreach (var form in targets)
                    {
                        // Removed by reference from both lists, one form at a time.
                        _Project.Value.FormFiles.Remove(form.Form);
                        Forms.Remove(form);
                    }

                    // After redo the property panel is cleared; after undo it shows the restored
                    // forms again, either as a multi-selection or as a single form.
                    group.Commands.OnExecuted += (isUndo) => {
                        SetupForms(_Project);
                        if (!isUndo) {
                            OnFormSelected(null);
                        }
                        else if (targets.Count > 1) {
                            OnFormsSelected(targets);
                        }
                        else {
                            OnFormSelected(targets.FirstOrDefault());
                        }
                    };
                }
                // The property panel is cleared once the deletion has run.
                OnFormSelected(null);
            });
        }
    }
}
