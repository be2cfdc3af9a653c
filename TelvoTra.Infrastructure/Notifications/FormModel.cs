/*
 * Keeps the editing state of one form: the form file, a rendered thumbnail bitmap, the selected
 * controls and the selected memo. Each selection entry is a GroupSelection whose GroupId is either
 * a shared group id, covering every control with that id in its active layout, or 0, covering
 * exactly one ungrouped control. The click and rubber-band methods fill SelectedGroups. The move,
 * resize, arrange, align, fit, stacking-order, group, copy, paste and delete commands read that
 * selection, change the control layouts of the form, and then redraw either in place through
 * InvalidateForm or through UpdateThumbnail. Models come from a static cache keyed by the form's
 * UniId, so every caller holding the same id shares one selection until ClearInstanceCache runs.
 * Clicking a control clears the memo selection, and selecting a memo clears the control selection.
 */
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using GrabRect = TelvoTra.Infrastructure.Controls.GrabRect;
using SyvaRel;
using static SyvaRel.FormInfo;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TelvoTra.Infrastructure.Notifications
{
    /// <summary>
    /// Derives from Prism's BindableBase, so the setters that go through SetProperty raise
    /// PropertyChanged only when the stored value actually changes.
    /// </summary>
    public class FormModel : BindableBase
    {
        /// <summary>
        /// Backing field for Form; its setter also replaces the thumbnail.
        /// </summary>
        private FormFile _Form;
        /// <summary>
        /// The bitmap that the editing commands draw into. UpdateThumbnail keeps the same object
        /// while its pixel size still matches the active layout.
        /// </summary>
        private WriteableBitmap _Thumbnail;
        /// <summary>
        /// The current control selection, one entry per ungrouped control or per whole group.
        /// </summary>
        private ObservableCollection<GroupSelection> _SelectedGroups;

        /// <summary>
        /// Clipboard payload in which Controls[i] and Layouts[i] belong to the same pasted control.
        /// PasteControls pairs the two arrays by index over Controls.Length, so Layouts must be at
        /// least as long as Controls.
        /// </summary>
        public class ClipboardData
        {
            public UniControl[] Controls { get; set; }
            public ControlLayout[] Layouts { get; set; }

            /// <summary>
            /// Serializes this object to XML in memory and wraps the bytes in a DataObject.
            /// </summary>
            public DataObject GetClipboardData()
            {
                using (var ms = new MemoryStream())
                {
                    Serializer.Serialize(ms, this);
                    ms.Seek(0, SeekOrigin.Begin);
                    // The Type overload of the DataObject constructor uses the type's full name as
                    // the clipboard format, which is the same format that CanReadClipboard and
                    // ReadClipboard query.
                    return new DataObject(typeof(ClipboardData), ms.ToArray());
                }
            }

            /// <summary>
            /// Returns true when the clipboard holds this format and its payload is a byte array.
            /// The XML is not parsed here, so a true result does not guarantee that ReadClipboard
            /// will succeed.
            /// </summary>
            public static bool CanReadClipboard()
            {
                var dataObject = Clipboard.GetDataObject();
                if (dataObject == null || !dataObject.GetDataPresent(typeof(ClipboardData)))
                    return false;

                // GetData can return another object type for this format name, so only a byte
                // array counts as readable.
                return dataObject.GetData(typeof(ClipboardData)) is byte[];
            }

            /// <summary>
            /// Returns null when the format is missing, when the payload is not a byte array, or
            /// when the XML root does not deserialize to ClipboardData (the as cast). If the XML is
            /// malformed, Deserialize throws, and the exception reaches the caller.
            /// </summary>
            public static ClipboardData ReadClipboard()
            {
                var dataObject = Clipboard.GetDataObject();
                if (dataObject == null || !dataObject.GetDataPresent(typeof(ClipboardData)))
                    return null;

                if (!(dataObject.GetData(typeof(ClipboardData)) is byte[] data))
                    return null;

                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream(data);
                    // With DtdProcessing.Ignore and no XmlResolver, DTD declarations are skipped
                    // and no external resource is fetched while the clipboard bytes are parsed.
                    using (var reader = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                        return Serializer.Deserialize(reader) as ClipboardData;
                }
                finally
                {
                    // Runs even when Deserialize throws, so the stream is always disposed.
                    ms?.Dispose();
                }
            }

            /// <summary>
            /// A single XmlSerializer for the type is built once and reused by Serialize and
            /// Deserialize, which avoids rebuilding the serializer on every copy and paste.
            /// </summary>
            private static XmlSerializer Serializer { get; } = new XmlSerializer(typeof(ClipboardData));
        }

        /// <summary>
        /// Maps a form's UniId to its model. Entries stay until ClearInstanceCache runs, so a later
        /// FormFile with the same UniId gets the existing model, with its old Form and selection,
        /// and not a new one.
        /// </summary>
        private static ConcurrentDictionary<long, FormModel> InstanceCache { get; } = new ConcurrentDictionary<long, FormModel>();

        /// <summary>
        /// Private, so callers go through GetInstance and its cache. SelectedGroups is created
        /// first. The Form setter then builds a thumbnail, and UpdateThumbnail finds that bitmap
        /// already set, so it redraws it in place when the sizes match.
        /// </summary>
        private FormModel(FormFile formFile)
        {
            SelectedGroups = new ObservableCollection<GroupSelection>();
            Form = formFile;
            UpdateThumbnail();
        }

        /// <summary>
        /// Drops every cached model. Later GetInstance calls build new models, each with an empty
        /// selection.
        /// </summary>
        public static void ClearInstanceCache()
        {
            InstanceCache.Clear();
        }

        /// <summary>
        /// Returns null for a null file. Otherwise it returns the cached model for
        /// formFile.Value.UniId, creating one on first use.
        /// </summary>
        public static FormModel GetInstance(FormFile formFile)
        {
            if (formFile != null)
            {
                // Under concurrent calls, ConcurrentDictionary.GetOrAdd may run the factory more
                // than once, but only one model is stored and returned for a given key.
                return InstanceCache.GetOrAdd(formFile.Value.UniId, _ => new FormModel(formFile));
            }
            return null;
        }

        public FormFile Form
        {
            get { return _Form; }
            set
            {
                // The thumbnail is rendered from the new value before the field changes, so
                // Thumbnail's change notification is raised ahead of Form's. A null file or a null
                // Value sets Thumbnail to null.
                Thumbnail = value?.Value?.GetImageBitmap(value?.Value?.ActiveLayout);
                SetProperty(ref _Form, value);
            }
        }

        public WriteableBitmap Thumbnail
        {
            get { return _Thumbnail; }
            set { SetProperty(ref _Thumbnail, value); }
        }

        public ObservableCollection<GroupSelection> SelectedGroups
        {
            get { return _SelectedGroups; }
            set { SetProperty(ref _SelectedGroups, value); }
        }

        /// <summary>
        /// True only when at least one entry is a real group (nonzero GroupId). Single ungrouped
        /// controls do not count. The value is computed on each read and raises no change
        /// notification of its own.
        /// </summary>
        public bool IsAnyGroupSelected
        {
            get { return SelectedGroups.Any(tpl => tpl.GroupId != 0); }
        }

        public void ClearSelection()
        {
            SelectedGroups.Clear();
        }

        /// <summary>
        /// Returns the union box of every selected layout, or null when nothing is selected.
        /// angleEnabled is passed on to Util.GetBoundingBox unchanged.
        /// </summary>
        public Rect? SelectionBoundingBox(bool angleEnabled = false)
        {
            if (SelectedGroups.Any())
                return Util.GetBoundingBox(SelectedGroups.SelectMany(g => g.Layouts).Select(c => c.Layout), angleEnabled);
            return null;
        }

        /// <summary>
        /// Updates the control selection for a click at a point. With allowMultiple, the clicked
        /// control's entry (its single entry, or its whole group) is toggled in or out. Without it,
        /// a click on something already selected leaves the selection as is, and any other hit
        /// replaces the selection.
        /// </summary>
        public void ChangeControlSelectionAt(Point position, bool allowMultiple)
        {
            // Any click routed through here ends the memo selection, whether or not a control is
            // hit.
            SelectedMemo = null;

            // The point is truncated to whole pixels before the hit test.
            var control = Form?.Value?.GetControl((int)position.X, (int)position.Y);
            // A click on empty space keeps the selection in multi-select mode and clears it
            // otherwise.
            if (control == null)
            {
                if (allowMultiple)
                    return;
                else
                    SelectedGroups.Clear();
                return;
            }

            if (allowMultiple)
            {
                // An ungrouped control is found by the UniId of the only control in a GroupId 0
                // entry. If that entry already exists, it is removed, which toggles the control
                // off.
                if (control.ActiveLayout.GroupId == 0)
                {
                    int index = SelectedGroups.FindIndex(tpl => tpl.GroupId == 0 && tpl.Layouts.First().Control.UniId == control.UniId);
                    if (index >= 0)
                    {
                        SelectedGroups.RemoveAt(index);
                        return;
                    }
                    SelectedGroups.Add(new GroupSelection
                    {
                        GroupId = 0,
                        Layouts = new List<GroupSelection.SelectedLayout>
                        {
                            new GroupSelection.SelectedLayout
                            {
                                Control = control,
                                Layout = control.ActiveLayout,
                            }
                        }
                    });
                    return;
                }
                // A grouped control toggles the whole group. Its entry is matched by GroupId
                // alone.
                int groupIndex = SelectedGroups.FindIndex(tpl => control.ActiveLayout.GroupId == tpl.GroupId);
                if (groupIndex >= 0)
                {
                    SelectedGroups.RemoveAt(groupIndex);
                    return;
                }
                // Collects every control whose active layout carries the same group id, including
                // the clicked one, so the whole group is selected together.
                var groupControls = Form?.Value?.ControlList?.Where(c => c.ActiveLayout.GroupId == control.ActiveLayout.GroupId);
                SelectedGroups.Add(new GroupSelection
                {
                    GroupId = control.ActiveLayout.GroupId,
                    Layouts = groupControls.Select(c => new GroupSelection.SelectedLayout { Control = c, Layout = c.ActiveLayout }).ToList(),
                });
                return;
            }

            // Single-select mode: the clicked ungrouped control is already selected, so the
            // existing selection, which may hold several entries, is kept.
            if (SelectedGroups.FindIndex(tpl => tpl.GroupId == 0 && tpl.Layouts.First().Control.UniId == control.UniId) >= 0)
            {
                return;
            }
            // The nonzero check is needed here. Without it, an ungrouped control would match any
            // GroupId 0 entry, and clicking an unselected single control would return early
            // instead of selecting it.
            if (control.ActiveLayout.GroupId != 0 && SelectedGroups.FindIndex(tpl => control.ActiveLayout.GroupId == tpl.GroupId) >= 0)
            {
                return;
            }

            // The clicked control was not selected, so it replaces the whole selection, either
            // alone or with its group.
            SelectedGroups.Clear();
            if (control.ActiveLayout.GroupId == 0)
            {
                SelectedGroups.Add(new GroupSelection
                {
                    GroupId = 0,
                    Layouts = new List<GroupSelection.SelectedLayout>
                    {
                        new GroupSelection.SelectedLayout
                        {
                            Control = control,
                            Layout = control.ActiveLayout,
                        }
                    }
                });
                return;
            }
            var sameGroupControls = Form?.Value?.ControlList?.Where(c => c.ActiveLayout.GroupId == control.ActiveLayout.GroupId);
            SelectedGroups.Add(new GroupSelection
            {
                GroupId = control.ActiveLayout.GroupId,
                Layouts = sameGroupControls.Select(c => new GroupSelection.SelectedLayout { Control = c, Layout = c.ActiveLayout }).ToList(),
            });
        }

        /// <summary>
        /// Rubber-band selection. An ungrouped control is selected only when its own box lies fully
        /// inside rect, and a group is selected only when the union box of all its members does.
        /// Partial overlap selects nothing, and earlier selections are discarded.
        /// </summary>
        public void SelectControlsInside(Rect rect)
        {
            // As with a click, a rubber band ends the memo selection.
            SelectedMemo = null;
            
            // Maps each group id to the list of (control, active layout) pairs that use it. Key 0
            // holds every ungrouped control.
            var groups = Form?.Value
                            ?.ControlList
                            .Select(c => (Control: c, ActiveLayout: c.ActiveLayout))
                            .GroupBy(tpl => tpl.ActiveLayout.GroupId)
                            .ToDictionary(g => g.Key, g => g.ToList());
            // The selection is cleared only after the grouping is built.
            SelectedGroups.Clear();
            if (groups.TryGetValue(0, out var g0))
            {
                foreach (var (control, layout) in g0)
                {
                    // BoundingBox(true) yields edge coordinates, not a size. For example, l=10,
                    // t=20, r=50, b=40 becomes Rect(10, 20, 40, 20) for the containment test.
                    var (l, t, r, b) = layout.BoundingBox(true);
                    // WPF Rect.Contains(Rect) is true only when the inner rectangle lies entirely
                    // within rect.
                    if (rect.Contains(new Rect(l, t, r - l, b - t)))
                    {
                        SelectedGroups.Add(new GroupSelection
                        {
                            GroupId = 0,
                            Layouts = new List<GroupSelection.SelectedLayout>
                            {
                                new GroupSelection.SelectedLayout
                                {
                                    Control = control,
                                    Layout = layout,
                                }
                            }
                        });
                    }
                }
            }
            // Key 0 was handled above, one control at a time. The remaining keys are judged as
            // whole groups.
            foreach (var pair in groups)
            {
                if (pair.Key == 0)
                    continue;
                var r = Util.GetBoundingBox(pair.Value.Select(v => v.ActiveLayout), true);
                if (rect.Contains(r))
                {
                    SelectedGroups.Add(new GroupSelection
                    {
                        GroupId = pair.Key,
                        Layouts = pair.Value.Select(v => new GroupSelection.SelectedLayout { Control = v.Control, Layout = v.ActiveLayout }).ToList(),
                    });
                }
            }
        }

        /// <summary>
        /// Moves layouts by the vector from "from" to "to". For example, from (10,10) to (25,5)
        /// adds 15 to Left and subtracts 5 from Top. Without a layouts argument, every selected
        /// layout moves. The arrange and align methods pass false for invalidateForm so that
        /// several moves are followed by a single redraw.
        /// </summary>
        public void DragControls(Point from, Point to, IEnumerable<ControlLayout> layouts = null, bool invalidateForm = true)
        {
            // The default sequence is built from SelectedGroups at the time it is enumerated,
            // which is the loop just below.
            var list = layouts ?? SelectedGroups.SelectMany(g => g.Layouts).Select(l => l.Layout);
            foreach (var layout in list)
            {
                // Every layout gets the same offset, so controls keep their positions relative to
                // each other.
                layout.Left += to.X - from.X;
                layout.Top += to.Y - from.Y;
            }
            // The redraw goes into the existing Thumbnail through InvalidateForm. Unlike
            // UpdateThumbnail, it does not compare the bitmap size with the layout.
            if (invalidateForm)
            {
                Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
            }
        }

        /// <summary>
        /// Resizes selection entries to target rectangles. newSizes is keyed by GroupId for groups
        /// and by the control's UniId for single-control entries, which is the keying the Fit
        /// methods use. Entries with no matching key are left alone, and the thumbnail is refreshed
        /// at the end.
        /// </summary>
        public void ReshapeGroups(Dictionary<long, Rect> newSizes)
        {
            foreach (var selection in SelectedGroups)
            {
                if (newSizes.TryGetValue(selection.GroupId, out var newSize))
                {
                    // The list is materialized because it is read twice: once for the old box and
                    // once for the per-layout loop.
                    var rectList = selection.Layouts.Select(l => l.Layout).ToList();
                    // Example: the old group spans (10,10)-(110,60), which is 100x50, and the
                    // target is Rect(20,10,80,50). NewCoord is then (10,10)+(80,50) = (90,60), and
                    // the group is later shifted right by 20-10 = 10.
                    var oldSize = Util.GetBoundingBox(rectList);
                    // Builds one edge move with all four edge flags set. The move takes the old
                    // box from its bottom-right corner to its top-left plus the new size. Each
                    // member is then recomputed from this move, taking its angle into account.
                    var moveEvent = new GrabRect.EdgeMoveEventArgs
                    {
                        Origin = oldSize.TopLeft,
                        OriginalCoord = oldSize.BottomRight,
                        NewCoord = oldSize.TopLeft + (newSize.BottomRight - newSize.TopLeft),
                        Type = GrabRect.EdgeMoveEventArgs.MoveType.Left | GrabRect.EdgeMoveEventArgs.MoveType.Right | GrabRect.EdgeMoveEventArgs.MoveType.Top | GrabRect.EdgeMoveEventArgs.MoveType.Bottom,
                    };
                    foreach (var layout in rectList)
                    {
                        var r = GrabRect.GetNewPosition(layout.Rectangle, layout.Angle, moveEvent);
                        // The resize above stays anchored at the old top-left, so adding the
                        // difference between the new and old top-left moves the resized group to
                        // newSize's position.
                        layout.Left = r.Left + newSize.Left - oldSize.Left;
                        layout.Top = r.Top + newSize.Top - oldSize.Top;
                        layout.Width = r.Width;
                        layout.Height = r.Height;
                    }
                }
                else if (newSizes.TryGetValue(selection.Layouts.First().Control.UniId, out newSize))
                {
                    var layout = selection.Layouts.First().Layout;
                    layout.Left = newSize.Left;
                    layout.Top = newSize.Top;
                    layout.Width = newSize.Width;
                    layout.Height = newSize.Height;
                }
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// With no bitmap yet, or when the bitmap's pixel size differs from the active layout, a
        /// new bitmap is assigned, which raises Thumbnail's change notification. When the size
        /// matches, the same bitmap is redrawn in place, so bindings keep the same object. Nothing
        /// happens when there is no active layout.
        /// </summary>
        public void UpdateThumbnail()
        {
            if (Thumbnail == null)
            {
                var layoutSetting = Form?.Value?.ActiveLayout;
                if (layoutSetting != null)
                    Thumbnail = Form?.Value?.GetImageBitmap(layoutSetting);
            }
            else
            {
                var layoutSetting = Form?.Value?.ActiveLayout;
                if (layoutSetting != null)
                {
                    // Example: a bitmap of 800x600 with a layout of 800x600 is redrawn in place.
                    // After the layout is resized to 1024x600, a new bitmap replaces it.
                    if (Thumbnail.PixelWidth == layoutSetting.Width && Thumbnail.PixelHeight == layoutSetting.Height)
                    {
                        Form?.Value?.InvalidateForm(Thumbnail, layoutSetting);
                    }
                    else
                    {
                        Thumbnail = Form?.Value?.GetImageBitmap(layoutSetting);
                    }
                }
            }
        }

        /// <summary>
        /// Gives every selected layout one new group id and turns the selection into a single entry
        /// for that group. Only the layout objects held in the selection are changed, which are the
        /// active-layout ones when selected.
        /// </summary>
        public void MakeGroup()
        {
            var newGroupId = Util.GenerateUniId();
            // The entries are flattened before Clear, because the list keeps the SelectedLayout
            // objects that are reused in the new entry.
            var layouts = SelectedGroups.SelectMany(tpl => tpl.Layouts).ToList();
            SelectedGroups.Clear();
            foreach (var l in layouts)
            {
                l.Layout.GroupId = newGroupId;
            }
            SelectedGroups.Add(new GroupSelection { GroupId = newGroupId, Layouts = layouts });
        }

        /// <summary>
        /// Sets GroupId to 0 on every selected layout and reselects the same controls as separate
        /// single-control entries.
        /// </summary>
        public void BreakGroup()
        {
            var layouts = SelectedGroups.SelectMany(tpl => tpl.Layouts).ToList();
            foreach (var l in layouts)
            {
                l.Layout.GroupId = 0;
            }
            SelectedGroups.Clear();
            // The selection keeps one entry per control, in the order the flattened list produced.
            SelectedGroups.AddRange(layouts.Select(l => new GroupSelection { GroupId = 0, Layouts = new List<GroupSelection.SelectedLayout>{ l } }));
        }

        /// <summary>
        /// Puts the selected controls and their layouts on the clipboard as paired arrays, in
        /// selection order. An empty selection leaves the clipboard untouched.
        /// </summary>
        public void CopyControls()
        {
            var total = SelectedGroups.Sum(group => group.Layouts.Count);
            if (total == 0)
                return;

            var clipboardData = new ClipboardData
            {
                Controls = new UniControl[total],
                Layouts = new ControlLayout[total],
            };
            // A shared index keeps Controls[i] and Layouts[i] on the same pasted control.
            int index = 0;
            foreach (var layout in SelectedGroups.SelectMany(group => group.Layouts))
            {
                clipboardData.Controls[index] = layout.Control;
                clipboardData.Layouts[index] = layout.Layout;
                index++;
            }
            Clipboard.SetDataObject(clipboardData.GetClipboardData());
        }

        /// <summary>
        /// Reads the clipboard payload. It returns null when there is no readable payload of this
        /// type.
        /// </summary>
        private ClipboardData GetClipboardControls()
        {
            return ClipboardData.ReadClipboard();
        }

        /// <summary>
        /// Forwards to the byte-payload check only; the XML is not parsed.
        /// </summary>
        public bool CanPasteControls()
        {
            return ClipboardData.CanReadClipboard();
        }

        /// <summary>
        /// Pasted pairs are grouped by GroupId, and each group goes through the form's RenewUniId.
        /// The groups RenewUniId returns feed every later step: parenting, adding to the form's
        /// lists, copying into the other layouts, renaming and selection. Nothing changes when the
        /// clipboard holds no readable payload.
        /// </summary>
        public void PasteControls()
        {
            var data = GetClipboardControls();
            if (data == null)
                return;

            // The previous selection is dropped before the pasted controls become the new
            // selection.
            SelectedGroups.Clear();
            // Pairs the two arrays by index. All ungrouped pasted controls land in one GroupBy
            // bucket with key 0; the last step splits that bucket again.
            var list = Enumerable.Range(0, data.Controls.Length)
                                    .Select(i => new GroupSelection.SelectedLayout { Control = data.Controls[i], Layout = data.Layouts[i] })
                                    .GroupBy(x => x.Layout.GroupId)
                                    .Select(g => Form.Value.RenewUniId(g))
                                    .ToList();

            // A null control is tolerated in parenting, but its layout is still attached to the
            // active layout.
            foreach (var layout in list.SelectMany(g => g.Layouts))
            {
                layout.Control?.SetupParent(Form.Value);
                layout.Layout.SetupParent(Form.Value.ActiveLayout);
            }
            // Null controls are kept out of the control list, while their layouts are still added
            // in the next step.
            Form.Value.ControlList.AddRange(list.SelectMany(g => g.Layouts).Select(l => l.Control).Where(c => c != null));
            Form.Value.ActiveLayout.ControlLayoutList.AddRange(list.SelectMany(g => g.Layouts).Select(l => l.Layout));
            // Every other layout gets its own layout of each new control, as CreateControlAt gives.
            foreach (var formLayout in Form.Value.LayoutList.Where(l => l != Form.Value.ActiveLayout))
            {
                foreach (var pasted in list.SelectMany(g => g.Layouts).Where(l => l.Control != null))
                {
                    // Each other form layout gets a clone with a fresh LayoutId, so no two form
                    // layouts share a layout id. The clone keeps the pasted position, size and
                    // group id.
                    var copy = pasted.Layout.Clone();
                    copy.LayoutId = Util.GenerateUniId();
                    copy.SetupParent(formLayout);
                    formLayout.ControlLayoutList.Add(copy);
                }
            }
            Form.Value.RenewName(list.SelectMany(g => g.Layouts).Select(l => l.Control));
            // Ungrouped pastes become one entry per control, while each real group stays as a
            // single entry.
            SelectedGroups.AddRange(list.SelectMany(g => g.GroupId == 0 ? g.Layouts.Select(l => new GroupSelection { GroupId = 0, Layouts = new List<GroupSelection.SelectedLayout>{ l } }) : new List<GroupSelection> { g }));
        }

        /// <summary>
        /// Removes each selected control from the control list, and removes every layout in every
        /// form layout whose ModelId is that control's UniId. It then clears the selection and
        /// redraws.
        /// </summary>
        public void DeleteControls()
        {
            foreach (var layout in SelectedGroups.SelectMany(group => group.Layouts))
            {
                Form?.Value?.ControlList?.Remove(layout.Control);
                foreach (var formLayout in Form.Value.LayoutList)
                {
                    // ToList takes a snapshot of the matches, because the collection is modified
                    // inside the loop and could not be removed from while still being enumerated.
                    foreach (var item in formLayout.ControlLayoutList.Where(cl => cl.ModelId == layout.Control.UniId).ToList())
                        formLayout.ControlLayoutList.Remove(item);
                }
            }
            SelectedGroups.Clear();
            UpdateThumbnail();
        }

        /// <summary>
        /// Moves each selected control to the end of ControlList, in selection order, so the last
        /// one processed ends up at the very end.
        /// </summary>
        public void BringToTop()
        {
            var layouts = SelectedGroups.SelectMany(g => g.Layouts).Select(l => l.Control);
            foreach (var layout in layouts)
            {
                Form.Value.ControlList.Remove(layout);
                Form.Value.ControlList.Add(layout);
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// Moves each selected control one position toward the end of ControlList. A control that
        /// is already last stays where it is.
        /// </summary>
        public void BringToFront()
        {
            var layouts = SelectedGroups.SelectMany(g => g.Layouts).Select(l => l.Control);
            foreach (var layout in layouts)
            {
                var index = Form.Value.ControlList.IndexOf(layout);
                // For example, in a list of 5, a control at index 2 is reinserted at index 3. A
                // control at index 4 is left alone.
                if (index < Form.Value.ControlList.Count - 1)
                {
                    Form.Value.ControlList.Remove(layout);
                    Form.Value.ControlList.Insert(index + 1, layout);
                }
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// Moves each selected control one position toward index 0. A control already at index 0
        /// stays where it is.
        /// </summary>
        public void BringToBack()
        {
            var layouts = SelectedGroups.SelectMany(g => g.Layouts).Select(l => l.Control);
            foreach (var layout in layouts)
            {
                var index = Form.Value.ControlList.IndexOf(layout);
                if (index > 0)
                {
                    Form.Value.ControlList.Remove(layout);
                    Form.Value.ControlList.Insert(index - 1, layout);
                }
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// Inserts each selected control at index 0, in selection order, so the last one processed
        /// ends up first.
        /// </summary>
        public void BringToBottom()
        {
            var layouts = SelectedGroups.SelectMany(g => g.Layouts).Select(l => l.Control);
            foreach (var layout in layouts)
            {
                Form.Value.ControlList.Remove(layout);
                Form.Value.ControlList.Insert(0, layout);
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// Spaces the left edges of the selection entries evenly along X. The entries with the
        /// smallest and largest left edges stay put. Fewer than three entries leave nothing to
        /// distribute.
        /// </summary>
        public void ArrangeHorizontalLeft()
        {
            var groups = SelectedGroups.Select(group =>
            {
                var boundingBox = Util.GetBoundingBox(group.Layouts.Select(c => c.Layout));
                return (group.GroupId, group.Layouts, boundingBox.Left);
            }).ToList();
            if (groups.Count <= 2)
                return;

            // Sorting by left edge keeps the current left-to-right order of the entries.
            groups.Sort((a, b) => a.Left.CompareTo(b.Left));
            double x1 = groups.First().Left;
            double x2 = groups.Last().Left;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                // Example: left edges 0, 30 and 100 give the middle entry a target of
                // (100-0)/2*1+0 = 50. The Y values of both points are 0, so only X moves.
                double x = (x2 - x1) / (groups.Count - 1) * i + x1;
                DragControls(new Point(groups[i].Left, 0), new Point(x, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            // A single redraw follows all the moves made with invalidateForm set to false.
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Works like ArrangeHorizontalLeft, but spaces the right edges evenly between the
        /// outermost two. It needs at least three entries.
        /// </summary>
        public void ArrangeHorizontalRight()
        {
            var groups = SelectedGroups.Select(group =>
            {
                var boundingBox = Util.GetBoundingBox(group.Layouts.Select(c => c.Layout));
                return (group.GroupId, group.Layouts, boundingBox.Right);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Right.CompareTo(b.Right));
            double x1 = groups.First().Right;
            double x2 = groups.Last().Right;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                double x = (x2 - x1) / (groups.Count - 1) * i + x1;
                DragControls(new Point(groups[i].Right, 0), new Point(x, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Works like ArrangeHorizontalLeft, using the horizontal centers of the entry boxes.
        /// </summary>
        public void ArrangeHorizontalCenter()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).X);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            double x1 = groups.First().Center;
            double x2 = groups.Last().Center;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                double x = (x2 - x1) / (groups.Count - 1) * i + x1;
                DragControls(new Point(groups[i].Center, 0), new Point(x, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Spreads the horizontal centers evenly across the form width with count+1 equal steps, so
        /// this also works for a single entry. Entries keep their current left-to-right order.
        /// </summary>
        public void ArrangeHorizontalFormCenter()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).X);
            }).ToList();
            if (groups.Count == 0)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            var width = Form.Value.ActiveLayout.Width;
            for (int i = 0; i < groups.Count; i++)
            {
                // Example: a width of 300 with two entries puts the centers at 100 and 200. A
                // single entry would be centered at 150.
                var x = width / (groups.Count + 1) * (i + 1);
                DragControls(new Point(groups[i].Center, 0), new Point(x, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Makes the gaps between entry boxes equal, keeping the first and last entries (by center)
        /// in place. It needs at least three entries.
        /// </summary>
        public void ArrangeHorizontal()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).X, g.Right, g.Width);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            var first = groups.First();
            var last = groups.Last();
            // This is the free space between the first box's left edge and the last box's right
            // edge, less all box widths. Example: widths 10, 20 and 10, with the first spanning
            // 0-10 and the last 90-100, give 100-10-40+10 = 60, which is two gaps of 30.
            var totalWidth = last.Right - first.Right - groups.Sum(tpl => tpl.Width) + first.Width;
            var currentRight = first.Right;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                // Each step adds one gap plus the box's own width to the previous right edge. In
                // the example, the middle box's right edge becomes 10+30+20 = 60, so it spans
                // 40-60.
                currentRight += totalWidth / (groups.Count - 1) + groups[i].Width;
                DragControls(new Point(groups[i].Right, 0), new Point(currentRight, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Places all entries with equal gaps across the full form width, including one gap before
        /// the first and one after the last. It works for a single entry.
        /// </summary>
        public void ArrangeHorizontalForm()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).X, g.Right, g.Width);
            }).ToList();
            if (groups.Count == 0)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            // Example: a width of 100 with two boxes of width 20 gives 60 free, split into three
            // gaps of 20. The boxes then span 20-40 and 60-80.
            var totalWidth = Form.Value.ActiveLayout.Width - groups.Sum(tpl => tpl.Width);
            var currentRight = 0d;
            for (int i = 0; i < groups.Count; i++)
            {
                // The running right edge starts at 0, the form's left side.
                currentRight += totalWidth / (groups.Count + 1) + groups[i].Width;
                DragControls(new Point(groups[i].Right, 0), new Point(currentRight, 0), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// The vertical counterpart of ArrangeHorizontalLeft. Top edges are spaced evenly between
        /// the highest and lowest entries, and only Y changes.
        /// </summary>
        public void ArrangeVerticalTop()
        {
            var groups = SelectedGroups.Select(group =>
            {
                var boundingBox = Util.GetBoundingBox(group.Layouts.Select(c => c.Layout));
                return (group.GroupId, group.Layouts, boundingBox.Top);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Top.CompareTo(b.Top));
            double y1 = groups.First().Top;
            double y2 = groups.Last().Top;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                double y = (y2 - y1) / (groups.Count - 1) * i + y1;
                DragControls(new Point(0, groups[i].Top), new Point(0, y), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Spaces the bottom edges evenly between the outermost two entries. It needs at least
        /// three entries.
        /// </summary>
        public void ArrangeVerticalBottom()
        {
            var groups = SelectedGroups.Select(group =>
            {
                var boundingBox = Util.GetBoundingBox(group.Layouts.Select(c => c.Layout));
                return (group.GroupId, group.Layouts, boundingBox.Bottom);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Bottom.CompareTo(b.Bottom));
            double y1 = groups.First().Bottom;
            double y2 = groups.Last().Bottom;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                double y = (y2 - y1) / (groups.Count - 1) * i + y1;
                DragControls(new Point(0, groups[i].Bottom), new Point(0, y), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Spaces the vertical centers evenly between the outermost two entries. It needs at least
        /// three entries.
        /// </summary>
        public void ArrangeVerticalCenter()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).Y);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            double y1 = groups.First().Center;
            double y2 = groups.Last().Center;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                double y = (y2 - y1) / (groups.Count - 1) * i + y1;
                DragControls(new Point(0, groups[i].Center), new Point(0, y), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Spreads the vertical centers over the form height in count+1 equal steps. For example, a
        /// height of 300 with two entries puts the centers at 100 and 200.
        /// </summary>
        public void ArrangeVerticalFormCenter()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).Y);
            }).ToList();
            if (groups.Count == 0)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            var height = Form.Value.ActiveLayout.Height;
            for (int i = 0; i < groups.Count; i++)
            {
                var y = height / (groups.Count + 1) * (i + 1);
                DragControls(new Point(0, groups[i].Center), new Point(0, y), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Makes the vertical gaps between entry boxes equal, keeping the top-most and bottom-most
        /// entries (by center) fixed.
        /// </summary>
        public void ArrangeVertical()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).Y, g.Bottom, g.Height);
            }).ToList();
            if (groups.Count <= 2)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            var first = groups.First();
            var last = groups.Last();
            // The free vertical space between the first box's top and the last box's bottom, after
            // subtracting every box height. It is split into count-1 gaps.
            var totalHeight = last.Bottom - first.Bottom - groups.Sum(tpl => tpl.Height) + first.Height;
            var currentBottom = first.Bottom;
            for (int i = 1; i < groups.Count - 1; i++)
            {
                currentBottom += totalHeight / (groups.Count - 1) + groups[i].Height;
                DragControls(new Point(0, groups[i].Bottom), new Point(0, currentBottom), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Places all entries with equal vertical gaps over the full form height, including the
        /// gaps above the first and below the last.
        /// </summary>
        public void ArrangeVerticalForm()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var g = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(g).Y, g.Bottom, g.Height);
            }).ToList();
            if (groups.Count == 0)
                return;

            groups.Sort((a, b) => a.Center.CompareTo(b.Center));
            // Example: a height of 100 with two boxes of height 20 leaves 60, so the boxes span
            // 20-40 and 60-80.
            var totalHeight = Form.Value.ActiveLayout.Height - groups.Sum(tpl => tpl.Height);
            var currentBottom = 0d;
            for (int i = 0; i < groups.Count; i++)
            {
                currentBottom += totalHeight / (groups.Count + 1) + groups[i].Height;
                DragControls(new Point(0, groups[i].Bottom), new Point(0, currentBottom), groups[i].Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry as one unit so that its box's left edge meets the smallest left edge in
        /// the selection. The arrangement inside a group is kept. It needs at least two entries.
        /// </summary>
        public void AlignHorizontalLeft()
        {
            var groups = SelectedGroups.Select(selection =>
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                return (selection.GroupId, selection.Layouts, bounding.Left);
            }).ToList();
            if (groups.Count <= 1)
                return;

            // The left-most entry is moved by zero, so it stays in place.
            var min = groups.Min(s => s.Left);
            foreach (var (_, layouts, left) in groups)
            {
                DragControls(new Point(left, 0), new Point(min, 0), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's right edge meets the largest right edge in the
        /// selection.
        /// </summary>
        public void AlignHorizontalRight()
        {
            var groups = SelectedGroups.Select(selection =>
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                return (selection.GroupId, selection.Layouts, bounding.Right);
            }).ToList();
            if (groups.Count <= 1)
                return;

            var max = groups.Max(s => s.Right);
            foreach (var (_, layouts, right) in groups)
            {
                DragControls(new Point(right, 0), new Point(max, 0), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry's horizontal center to the midpoint between the smallest and largest
        /// centers, not to their average. For example, centers 10, 20 and 70 all move to 40.
        /// </summary>
        public void AlignHorizontalCenter()
        {
            var groups = SelectedGroups.Select(tpl =>
            {
                var bounding = Util.GetBoundingBox(tpl.Layouts.Select(c => c.Layout));
                return (tpl.GroupId, tpl.Layouts, Center: Util.Center(bounding).X);
            }).ToList();
            if (groups.Count <= 1)
                return;

            var min = groups.Min(s => s.Center);
            var max = groups.Max(s => s.Center);
            foreach (var (_, layouts, center) in groups)
            {
                DragControls(new Point(center, 0), new Point((min + max) / 2, 0), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's left edge is at X = 0. It works for any number of
        /// entries, including one. With nothing selected, only the redraw happens.
        /// </summary>
        public void AlignHorizontalFormLeft()
        {
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(bounding.Left, 0), new Point(0, 0), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's right edge sits on the form's right side, at the
        /// active layout's width.
        /// </summary>
        public void AlignHorizontalFormRight()
        {
            var width = Form.Value.ActiveLayout.Width;
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(bounding.Right, 0), new Point(width, 0), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Centers each entry horizontally on the form, each one separately, so the entries may end
        /// up overlapping.
        /// </summary>
        public void AlignHorizontalFormCenter()
        {
            var formCenter = Form.Value.ActiveLayout.Width / 2;
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(Util.Center(bounding).X, 0), new Point(formCenter, 0), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's top meets the smallest top in the selection. It needs
        /// at least two entries.
        /// </summary>
        public void AlignVerticalTop()
        {
            var groups = SelectedGroups.Select(selection =>
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                return (selection.GroupId, selection.Layouts, bounding.Top);
            }).ToList();
            if (groups.Count <= 1)
                return;

            var min = groups.Min(s => s.Top);
            foreach (var (_, layouts, top) in groups)
            {
                DragControls(new Point(0, top), new Point(0, min), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's bottom meets the largest bottom in the selection.
        /// </summary>
        public void AlignVerticalBottom()
        {
            var groups = SelectedGroups.Select(selection =>
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                return (selection.GroupId, selection.Layouts, bounding.Bottom);
            }).ToList();
            if (groups.Count <= 1)
                return;

            var max = groups.Max(s => s.Bottom);
            foreach (var (_, layouts, bottom) in groups)
            {
                DragControls(new Point(0, bottom), new Point(0, max), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry's vertical center to the midpoint of the smallest and largest centers.
        /// </summary>
        public void AlignVerticalCenter()
        {
            var groups = SelectedGroups.Select(selection =>
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                return (selection.GroupId, selection.Layouts, Center: Util.Center(bounding).Y);
            }).ToList();
            if (groups.Count <= 1)
                return;

            var min = groups.Min(s => s.Center);
            var max = groups.Max(s => s.Center);
            foreach (var (_, layouts, center) in groups)
            {
                DragControls(new Point(0, center), new Point(0, (min + max) / 2), layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's top is at Y = 0.
        /// </summary>
        public void AlignVerticalFormTop()
        {
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(0, bounding.Top), new Point(0, 0), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Moves each entry so that its box's bottom sits at the active layout's height.
        /// </summary>
        public void AlignVerticalFormBottom()
        {
            var height = Form.Value.ActiveLayout.Height;
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(0, bounding.Bottom), new Point(0, height), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Centers each entry vertically on the form, each one separately.
        /// </summary>
        public void AlignVerticalFormCenter()
        {
            var formCenter = Form.Value.ActiveLayout.Height / 2;
            foreach (var selection in SelectedGroups)
            {
                var bounding = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                DragControls(new Point(0, Util.Center(bounding).Y), new Point(0, formCenter), selection.Layouts.Select(l => l.Layout), false);
            }
            Form?.Value?.InvalidateForm(Thumbnail, Form.Value.ActiveLayout);
        }

        /// <summary>
        /// Resizes every entry to the smallest box width in the selection, keeping its horizontal
        /// center, top and height. It needs at least two entries. The actual resizing is done by
        /// ReshapeGroups.
        /// </summary>
        public void FitToMinWidth()
        {
            var selections = SelectedGroups
                            .Select(selection =>
                            {
                                var boundingBox = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                                return (selection.GroupId, selection.Layouts, boundingBox);
                            })
                            .ToList();
            if (selections.Count <= 1)
                return;

            // The narrowest entry gets its own width back, so it is unchanged.
            var widthMin = selections.Min(s => s.boundingBox.Width);
            var newSize = new Dictionary<long, Rect>();
            foreach (var (groupId, layouts, boundingBox) in selections)
            {
                // Example: widths 40 and 100, with the wider box at left 0, give the wider box
                // Rect(0+(100-40)/2 = 30, top, 40, height), so its center stays at 50.
                var r = new Rect(boundingBox.Left + (boundingBox.Width - widthMin) / 2, boundingBox.Top, widthMin, boundingBox.Height);
                // Keys follow the rule in ReshapeGroups: a single-control entry uses the control's
                // UniId, and a multi-control entry uses its GroupId.
                if (layouts.Count == 1)
                {
                    newSize[layouts.First().Control.UniId] = r;
                }
                else
                {
                    newSize[groupId] = r;
                }
            }
            ReshapeGroups(newSize);
        }

        /// <summary>
        /// Resizes every entry to the largest box width, keeping its center.
        /// </summary>
        public void FitToMaxWidth()
        {
            var selections = SelectedGroups
                            .Select(selection =>
                            {
                                var boundingBox = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                                return (selection.GroupId, selection.Layouts, boundingBox);
                            })
                            .ToList();
            if (selections.Count <= 1)
                return;

            var widthMax = selections.Max(s => s.boundingBox.Width);
            var newSize = new Dictionary<long, Rect>();
            foreach (var (groupId, layouts, boundingBox) in selections)
            {
                // Here (width - widthMax)/2 is zero or negative, so narrower boxes grow evenly to
                // the left and to the right.
                var r = new Rect(boundingBox.Left + (boundingBox.Width - widthMax) / 2, boundingBox.Top, widthMax, boundingBox.Height);
                if (layouts.Count == 1)
                {
                    newSize[layouts.First().Control.UniId] = r;
                }
                else
                {
                    newSize[groupId] = r;
                }
            }
            ReshapeGroups(newSize);
        }

        /// <summary>
        /// Resizes every entry to the smallest box height, keeping its vertical center, left and
        /// width.
        /// </summary>
        public void FitToMinHeight()
        {
            var selections = SelectedGroups
                            .Select(selection =>
                            {
                                var boundingBox = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                                return (selection.GroupId, selection.Layouts, boundingBox);
                            })
                            .ToList();
            if (selections.Count <= 1)
                return;

            var heightMin = selections.Min(s => s.boundingBox.Height);
            var newSize = new Dictionary<long, Rect>();
            foreach (var (groupId, layouts, boundingBox) in selections)
            {
                // Example: heights 30 and 90 at top 0 give the taller box a top of 30 and a height
                // of 30, so its center stays at 45.
                var r = new Rect(boundingBox.Left, boundingBox.Top + (boundingBox.Height - heightMin) / 2, boundingBox.Width, heightMin);
                if (layouts.Count == 1)
                {
                    newSize[layouts.First().Control.UniId] = r;
                }
                else
                {
                    newSize[groupId] = r;
                }
            }
            ReshapeGroups(newSize);
        }

        /// <summary>
        /// Resizes every entry to the largest box height, growing evenly upward and downward.
        /// </summary>
        public void FitToMaxHeight()
        {
            var selections = SelectedGroups
                            .Select(selection =>
                            {
                                var boundingBox = Util.GetBoundingBox(selection.Layouts.Select(c => c.Layout));
                                return (selection.GroupId, selection.Layouts, boundingBox);
                            })
                            .ToList();
            if (selections.Count <= 1)
                return;

            var heightMax = selections.Max(s => s.boundingBox.Height);
            var newSize = new Dictionary<long, Rect>();
            foreach (var (groupId, layouts, boundingBox) in selections)
            {
                var r = new Rect(boundingBox.Left, boundingBox.Top + (boundingBox.Height - heightMax) / 2, boundingBox.Width, heightMax);
                if (layouts.Count == 1)
                {
                    newSize[layouts.First().Control.UniId] = r;
                }
                else
                {
                    newSize[groupId] = r;
                }
            }
            ReshapeGroups(newSize);
        }

        /// <summary>
        /// Creates a control of the given type in the form at position, redraws, makes it the only
        /// selected item, and returns its selection entry.
        /// </summary>
        public GroupSelection.SelectedLayout CreateControl(CONTROL_TYPE type, Rect position)
        {
            // CreateControlAt returns the control together with its layout, ready to be used as
            // the selection entry.
            var layout = Form.Value.CreateControlAt(type, position);
            UpdateThumbnail();
            SelectedGroups.Clear();
            SelectedGroups.Add(new GroupSelection { GroupId = 0, Layouts = new List<GroupSelection.SelectedLayout> { layout } });
            return layout;
        }

        /// <summary>
        /// Selection entries keep the layout object captured when they were selected. This method
        /// re-reads each control's ActiveLayout so the entries follow a change of the active form
        /// layout.
        /// </summary>
        public void UpdateSelectedLayout()
        {
            foreach (var selection in SelectedGroups)
            {
                foreach (var layoutSelection in selection.Layouts)
                {
                    layoutSelection.Layout = layoutSelection.Control.ActiveLayout;
                }
            }
        }

        /// <summary>
        /// Makes a newly created form layout the active one. The selection is cleared afterwards,
        /// because its entries refer to layout objects of the previous form layout.
        /// </summary>
        public void CreateFormLayout()
        {
            var result = Form.Value.CreateFormLayout();
            Form.Value.ActiveLayout = result;
            UpdateThumbnail();
            SelectedGroups.Clear();
        }

        /// <summary>
        /// Removes the active form layout and activates its neighbour. The last remaining layout is
        /// never removed, and nothing happens when the active layout is not found in LayoutList.
        /// </summary>
        public void RemoveFormLayout()
        {
            if (Form.Value.LayoutList.Count <= 1)
                return;
            var index = Form.Value.LayoutList.IndexOf(Form.Value.ActiveLayout);
            if (index < 0)
                return;
            Form.Value.LayoutList.RemoveAt(index);
            // Keeps the same index, or steps back when the removed layout was last. Example: with
            // three layouts, removing index 2 activates the new index 1, and removing index 0
            // activates the layout that moved into index 0.
            index = Math.Min(index, Form.Value.LayoutList.Count - 1);
            Form.Value.ActiveLayout = Form.Value.LayoutList[index];
            UpdateThumbnail();
            SelectedGroups.Clear();
        }

        /// <summary>
        /// Raised on every assignment to SelectedMemo, with the new memo or null.
        /// </summary>
        public event Action<FlowMemo> MemoSelectionChanged;
        private FlowMemo _selectedMemo;
        public FlowMemo SelectedMemo
        {
            get { return _selectedMemo; }
            set
            {
                SetProperty(ref _selectedMemo, value);
                // The event fires even when the value did not change, while SetProperty raises
                // PropertyChanged only on an actual change.
                MemoSelectionChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Returns the first memo, in FlowMemoList order, whose top-left corner lies inside the box
        /// from position to position plus range, with edges included. The memo's own size is not
        /// part of the test.
        /// </summary>
        private FlowMemo GetMemoAt(Point position, Size range)
        {
            double left = position.X;
            double top = position.Y;
            double right = position.X + range.Width;
            double bottom = position.Y + range.Height;
            foreach (var memo in Form.Value.FlowMemoList)
            {
                // Example: position (0,0) and range 24x24 match a memo at (24,10), but not one at
                // (25,0).
                if (left <= memo.Left && memo.Left <= right && top <= memo.Top && memo.Top <= bottom)
                    return memo;
            }
            return null;
        }

        /// <summary>
        /// Selects the memo under the probed box and returns whether one was found. A hit clears
        /// the control selection; a miss leaves the controls selected but sets the memo selection
        /// to null.
        /// </summary>
        public bool SelectMemoAt(Point position, Size range)
        {
            var memo = GetMemoAt(position, range);
            if (memo != null)
                ClearSelection();
            SelectedMemo = memo;
            return memo != null;
        }

        public FlowMemo CreateMemoAt(Point position, string author)
        {
            // Returns null when there is no form file or value. Otherwise the new memo is placed
            // at the point with a width and height of 0.
            var memo = Form?.Value?.CreateMemo();
            if (memo != null)
            {
                memo.Author = author;
                memo.Left = position.X;
                memo.Top = position.Y;
                memo.Width = 0;
                memo.Height = 0;
            }
            return memo;
        }

        /// <summary>
        /// Finds a free spot by stepping diagonally from the origin, one icon size at a time, until
        /// no memo's top-left corner lies in the probed box. It then creates the memo there. With a
        /// 24x24 icon, the probes are (0,0), (24,24), (48,48) and so on.
        /// </summary>
        public FlowMemo CreateMemoAt(Size iconSize, string author)
        {
            var position = new Point(0, 0);
            while (GetMemoAt(position, iconSize) != null)
            {
                position.X += iconSize.Width;
                position.Y += iconSize.Height;
            }
            return CreateMemoAt(position, author);
        }

        /// <summary>
        /// A picture with data can be linked only to buttons and labels. With no selection, the
        /// control under the point (and the rest of its group, if it has one) must all be buttons
        /// or labels. With a selection, every selected control must qualify, and the point must lie
        /// inside at least one selected layout.
        /// </summary>
        public bool CanLinkResourceAt(Point position, ResourceInfo resource)
        {
            if (!resource.IsPicture || resource.Data == null)
                return false;
            if (SelectedGroups.Count == 0)
            {
                var control = Form.Value.GetControl(position.X, position.Y);
                if (control == null)
                    return false;
                long gid = control.ActiveLayout.GroupId;
                // For a grouped control, the whole group must qualify, not just the control that
                // was hit.
                var controls = gid == 0 ? new List<UniControl> { control } : Form.Value.ControlList.Where(c => c.ActiveLayout.GroupId == gid);
                return controls.All(c => c.ControlType == CONTROL_TYPE.BUTTON || c.ControlType == CONTROL_TYPE.LABEL);
            }
            return SelectedGroups.All(g => g.Layouts.All(l => l.Control.ControlType == CONTROL_TYPE.BUTTON || l.Control.ControlType == CONTROL_TYPE.LABEL)) && 
                   SelectedGroups.Any(g => g.Layouts.Any(l => l.Layout.IsInsideControl(position.X, position.Y, true)));
        }

        /// <summary>
        /// The result depends only on the resource; position does not affect it.
        /// </summary>
        public bool CanMakeImageAt(Point position, ResourceInfo resource)
        {
            return resource.IsPicture && resource.Data != null;
        }

        /// <summary>
        /// Sets DisplayRelationText to the resource keyword and turns on DrawResource, either for
        /// the control (or group) under the point when nothing is selected, or for every selected
        /// control when something is. It does not repeat the picture and control-type checks of
        /// CanLinkResourceAt.
        /// </summary>
        public void LinkResourceAt(Point position, ResourceInfo resource)
        {
            if (SelectedGroups.Count == 0)
            {
                var control = Form.Value.GetControl(position.X, position.Y);
                if (control == null)
                    return;
                long gid = control.ActiveLayout.GroupId;
                // ToList keeps one fixed list, which is used both for the updates and for the new
                // selection entry.
                var controls = gid == 0 ? new List<UniControl> { control } : Form.Value.ControlList.Where(c => c.ActiveLayout.GroupId == gid).ToList();
                foreach (var c in controls)
                {
                    c.DisplayRelationText = resource.KeyWord;
                    c.DrawResource = true;
                }

                // After linking, the hit control or its whole group becomes the selection.
                SelectedGroups.Add(new GroupSelection
                {
                    GroupId = gid,
                    Layouts = controls.Select(c => new GroupSelection.SelectedLayout { Control = c, Layout = c.ActiveLayout }).ToList(),
                });
            }
            else
            {
                // When a selection exists, the point is ignored and every selected control is
                // linked.
                foreach (var l in SelectedGroups.SelectMany(g => g.Layouts))
                {
                    l.Control.DisplayRelationText = resource.KeyWord;
                    l.Control.DrawResource = true;
                }
            }
            UpdateThumbnail();
        }

        /// <summary>
        /// Creates a label at the point, sized to the picture's pixel width and height, and links
        /// the picture to it. CreateControl also makes the new label the only selected item.
        /// </summary>
        public void MakeImageAt(Point position, ResourceInfo resource)
        {
            if (!resource.IsPicture || resource.Data == null)
                return;
            var r = new Rect(position.X, position.Y, resource.Data.PixelWidth, resource.Data.PixelHeight);
            var control = CreateControl(CONTROL_TYPE.LABEL, r);
            control.Control.DisplayRelationText = resource.KeyWord;
            control.Control.DrawResource = true;
            // CreateControl already redrew once. This second redraw shows the label after
            // DrawResource and the keyword were set.
            UpdateThumbnail();
        }
    }
}
