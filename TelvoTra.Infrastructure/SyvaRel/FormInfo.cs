/*
 * Holds one form of a project, with its controls, layouts, flow memos, linked table with filter
 * and sort settings, flag bits and event method ids, and turns it into the binary block stream
 * that the designer renderer draws from. The XML serializer fills the public members, then
 * SetupParent links the tree to its project and FinishInitialization subscribes the child
 * collections and marks everything as saved. Ids stand for tables and methods and are resolved
 * through ParentProject when read. BinarySerialize writes the form block followed by its controls
 * and layouts, and InvalidateForm feeds that stream into the renderer to paint a layout into a
 * bitmap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.WindowsAPICodePack.Shell;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    [XmlRoot("Form")]
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        public const string DefaultName = "FormDesigner";

        [XmlIgnore]
        [Obsolete]
        public short Width;

        [XmlIgnore]
        [Obsolete]
        public short Height;

        [XmlIgnore]
        [Obsolete]
        public int CustomBackgroundColor;

        private ProjectInfo _ParentProject;
        [XmlIgnore]
        public ProjectInfo ParentProject
        {
            get{return _ParentProject;}
            // Goes through SetProperty like the other setters, so the change is recorded and
            // notified, while [XmlIgnore] keeps it out of the XML; SetupParent sets it after
            // loading.
            set { SetProperty(v => _ParentProject = v, _ParentProject, value); }
        }

        private Int64 _UniId;
        [XmlAttribute()]
        public Int64 UniId
        {
            get { return this._UniId; }
            set { SetProperty(v => _UniId = v, _UniId, value); }
        }

        private byte _MajorVersion;
        [XmlAttribute]
        public byte MajorVersion
        {
            get { return this._MajorVersion; }
            set { SetProperty(v => _MajorVersion = v, _MajorVersion, value); }
        }

        private byte _MinorVersion;
        [XmlAttribute]
        public byte MinorVersion
        {
            get { return this._MinorVersion; }
            set { SetProperty(v => _MinorVersion = v, _MinorVersion, value); }
        }

        private String _Name;
        [XmlAttribute()]
        public String Name
        {
            get { return this._Name; }
            set { SetProperty(v => this._Name = v, this._Name, value); }
        }

        private Int64 _RelationTableId;
        /// <summary>
        /// Only the id is stored in XML; RelationTable resolves it through the project, and 0 means
        /// no linked table.
        /// </summary>
        [XmlAttribute()]
        public Int64 RelationTableId
        {
            get { return this._RelationTableId; }
            set { SetProperty(v => this._RelationTableId = v, this._RelationTableId, value); }
        }
        [XmlIgnore]
        public TableInfo RelationTable
        {
            // Returns null when the form has no parent project or the project has no table with
            // this id; assigning null stores 0.
            get { return ParentProject?.GetTable(RelationTableId)?.Value; }
            set { RelationTableId = value?.UniId ?? 0; }
        }

        private byte _RelationTableFilterType;
        /// <summary>
        /// GetFilterText builds the filter from RelationTableFilterColumns when this is 1 and uses
        /// RelationTableFilter as written for any other value.
        /// </summary>
        [XmlAttribute()]
        public byte RelationTableFilterType
        {
            get { return this._RelationTableFilterType; }
            set { SetProperty(v => this._RelationTableFilterType = v, this._RelationTableFilterType, value); }
        }

        private String _RelationTableFilter;
        [XmlAttribute]
        public String RelationTableFilter
        {
            get { return this._RelationTableFilter; }
            set { SetProperty(v => this._RelationTableFilter = v, this._RelationTableFilter, value); }
        }

        private ObservableCollection<FilterColumn> _RelationTableFilterColumns;
        [XmlElement("RelationTableFilterColumn")]
        public ObservableCollection<FilterColumn> RelationTableFilterColumns
        {
            get { return _RelationTableFilterColumns; }
            set { SetProperty(ref _RelationTableFilterColumns, value); }
        }
        public String GetFilterText(Int64 tableId, byte filterType, String filterText, IEnumerable<FilterColumn> filterColumns)
        {
            // Example of type 1: columns A and B with an empty OrGroup and C and D with OrGroup
            // "g" give "(A AND B) AND (C OR D)", in the order the groups first appear.
            if (filterType == 1)
            {
                var builder = new StringBuilder();

                // If the table is not found, the loop is skipped and an empty string is returned,
                // not the free text.
                var tableInfo = ParentProject.GetTable(tableId);
                if (tableInfo != null)
                    foreach (var ag in filterColumns.GroupBy(x => x.OrGroup))
                    {
                        var bb = new StringBuilder();
                        foreach (var filterColumn in ag)
                        {
                            // A column that returns null is left out, and a group with no text
                            // left adds no empty parentheses.
                            var text = filterColumn.GetFilterText(tableInfo.Value);
                            if (text != null)
                            {
                                if (bb.Length > 0)
                                {
                                    // A null or empty OrGroup key joins its columns with AND; any
                                    // other key makes the group an OR group.
                                    bb.Append(string.IsNullOrEmpty(ag.Key) ? " AND " : " OR ");
                                }
                                bb.Append(text);
                            }
                        }
                        if (bb.Length > 0)
                        {
                            if (builder.Length > 0)
                            {
                                builder.Append(" AND ");
                            }
                            builder.Append("(").Append(bb.ToString()).Append(")");
                        }
                    }

                return builder.ToString();
            }
            else
            {
                return filterText;
            }
        }

        private byte _RelationTableSortType;
        /// <summary>
        /// As with the filter, 1 selects the column list in GetSortText and any other value uses
        /// RelationTableSort as written.
        /// </summary>
        [XmlAttribute]
        public byte RelationTableSortType
        {
            get { return this._RelationTableSortType; }
            set { SetProperty(v => this._RelationTableSortType = v, this._RelationTableSortType, value); }
        }

        private String _RelationTableSort;
        [XmlAttribute]
        public String RelationTableSort
        {
            get { return this._RelationTableSort; }
            set { SetProperty(v => this._RelationTableSort = v, this._RelationTableSort, value); }
        }

        private ObservableCollection<SortColumn> _RelationTableSortColumns;
        [XmlElement("RelationTableSortColumn")]
        public ObservableCollection<SortColumn> RelationTableSortColumns
        {
            get { return _RelationTableSortColumns; }
            set { SetProperty(ref _RelationTableSortColumns, value); }
        }

        public string GetSortText(long tableId, byte sortType, string sortText, IEnumerable<SortColumn> sortColumns)
        {
            if (sortType == 1)
            {
                var builder = new StringBuilder();

                var tableInfo = ParentProject.GetTable(tableId);
                if (tableInfo != null)
                    foreach (var sortColumn in sortColumns)
                    {
                        // Columns whose field is not in the table are skipped, so no dangling
                        // comma is written; example: NAME ascending and AGE descending give
                        // "NAME,AGE DESC".
                        var field = tableInfo.Value.GetField(sortColumn.ColumnId);
                        if (field != null)
                        {
                            if (builder.Length > 0)
                            {
                                builder.Append(",");
                            }
                            builder.Append(field.PhysicalName);
                            if (sortColumn.Order == SortColumn.ORDER.DESC)
                            {
                                builder.Append(" DESC");
                            }
                        }
                    }
                return builder.ToString();
            }
            else
            {
                return sortText;
            }
        }

        private byte _FormFlag;
        [XmlAttribute]
        public byte FormFlag
        {
            get { return _FormFlag; }
            // Both bool views read this byte, so their change notifications are raised here
            // whenever the byte changes.
            set { SetProperty(v => { _FormFlag = v; RaisePropertyChanged("FormFlagInsertable"); RaisePropertyChanged("FormFlagUpdateDelay"); }, _FormFlag, value); }
        }
        [XmlIgnore]
        public bool FormFlagInsertable
        {
            // Bit 0x80; example: clearing it on 0x81 gives 0x81 & ~0x80 = 0x01, which leaves the
            // update-delay bit as it was.
            get { return (FormFlag & 0x80) != 0; }
            set
            {
                if (value)
                {
                    FormFlag = (byte) (FormFlag | 0x80);
                }
                else
                {
                    FormFlag = (byte) (FormFlag & ~0x80);
                }
            }
        }
        [XmlIgnore]
        public bool FormFlagUpdateDelay
        {
            // Bit 0x01, independent of the insertable bit; 0x81 makes both properties true.
            get { return (FormFlag & 0x01) != 0; }
            set
            {
                if (value)
                {
                    FormFlag = (byte) (FormFlag | 0x01);
                }
                else
                {
                    FormFlag = (byte) (FormFlag & ~0x01);
                }
            }
        }

        private Int64 _OpenMethodId;
        /// <summary>
        /// The four method ids follow one pattern: only the id is stored, the matching property
        /// looks it up through the project, returns null if either is missing, and stores 0 for
        /// null.
        /// </summary>
        [XmlAttribute]
        public Int64 OpenMethodId
        {
            get { return _OpenMethodId; }
            set { SetProperty(v => _OpenMethodId = v, _OpenMethodId, value); }
        }
        [XmlIgnore]
        public MethodInfo OpenMethod
        {
            get { return ParentProject?.GetMethod(OpenMethodId)?.Value; }
            set { OpenMethodId = value?.UniId ?? 0; }
        }
        private Int64 _CloseMethodId;
        [XmlAttribute]
        public Int64 CloseMethodId
        {
            get { return _CloseMethodId; }
            set { SetProperty(v => _CloseMethodId = v, _CloseMethodId, value); }
        }
        [XmlIgnore]
        public MethodInfo CloseMethod
        {
            get { return ParentProject?.GetMethod(CloseMethodId)?.Value; }
            set { CloseMethodId = value?.UniId ?? 0; }
        }
        private Int64 _RotateMethodId;
        [XmlAttribute]
        public Int64 RotateMethodId
        {
            get { return _RotateMethodId; }
            set { SetProperty(v => _RotateMethodId = v, _RotateMethodId, value); }
        }
        [XmlIgnore]
        public MethodInfo RotateMethod
        {
            get { return ParentProject?.GetMethod(RotateMethodId)?.Value; }
            set { RotateMethodId = value?.UniId ?? 0; }
        }
        private Int64 _BackKeyMethodId;
        [XmlAttribute]
        public Int64 BackKeyMethodId
        {
            get { return _BackKeyMethodId; }
            set { SetProperty(v => _BackKeyMethodId = v, _BackKeyMethodId, value); }
        }
        [XmlIgnore]
        public MethodInfo BackKeyMethod
        {
            get { return ParentProject?.GetMethod(BackKeyMethodId)?.Value; }
            set { BackKeyMethodId = value?.UniId ?? 0; }
        }

        private String _FormNotes;
        [XmlAttribute()]
        public String FormNotes
        {
            get { return this._FormNotes; }
            set { SetProperty(v => this._FormNotes = v, this._FormNotes, value); }
        }

        private String _GroupName;
        [XmlAttribute()]
        public String GroupName
        {
            get { return this._GroupName; }
            set { SetProperty(v => this._GroupName = v, this._GroupName, value); }
        }

        private FormLayout _ActiveLayout = null;
        [XmlIgnore]
        public FormLayout ActiveLayout
        {
            get { return _ActiveLayout; }
            // The field is updated before the loop, so every control that is notified already sees
            // the new layout.
            set { SetProperty(v =>
            {
                _ActiveLayout = v;
                foreach (var control in ControlList)
                {
                    control.NotifyActiveLayoutUpdate();
                }
            }, _ActiveLayout, value); }
        }

        private ObservableCollection<FormLayout> _LayoutList;
        [XmlElement("FormLayout")]
        public ObservableCollection<FormLayout> LayoutList
        {
            get { return _LayoutList; }
            // A layout keeps its own position records for the controls (ControlLayoutList, matched
            // by ModelId to a control's UniId); GetControl and RenewUniId use those records.
            set { SetProperty(ref _LayoutList, value); }
        }

        private ObservableCollection<UniControl> _ControlList;
        [XmlElement("Control")]
        public ObservableCollection<UniControl> ControlList
        {
            get { return _ControlList; }
            set { SetProperty(ref _ControlList, value); }
        }

        private ObservableCollection<FlowMemo> _FlowMemoList;
        [XmlElement("FlowMemo")]
        public ObservableCollection<FlowMemo> FlowMemoList
        {
            get { return _FlowMemoList; }
            set { SetProperty(ref _FlowMemoList, value); }
        }

        private Brush _ThumbnailBackground;
        [XmlIgnore]
        public Brush ThumbnailBackground
        {
            get { return _ThumbnailBackground; }
            set { SetProperty(v=>_ThumbnailBackground = v, _ThumbnailBackground, value); }
        }

        private Boolean _IsVisible;
        [XmlIgnore]
        public Boolean IsVisible
        {
            get { return _IsVisible; }
            set { SetProperty(v => _IsVisible = v, _IsVisible, value); }
        }

        public FormInfo()
            : base()
        {
            // Each new form gets a fresh id; deserialization then overwrites it with the stored
            // UniId attribute.
            UniId = Util.GenerateUniId();
            MajorVersion = 0; MinorVersion = 0;
            Name = ""; GroupName = "";
            // Clearing the byte first makes the two bit setters start from zero, so a new form
            // ends with FormFlag 0x80: insertable, no update delay.
            FormFlag = 0;
            FormFlagInsertable = true;
            FormFlagUpdateDelay = false;
            // The collections are created here so that deserialization and the loops in
            // SetupParent and FinishInitialization always find a non-null collection.
            LayoutList = new ObservableCollection<FormLayout>();
            ControlList = new ObservableCollection<UniControl>();
            RelationTableFilterColumns = new ObservableCollection<FilterColumn>();
            RelationTableSortColumns = new ObservableCollection<SortColumn>();
            FlowMemoList = new ObservableCollection<FlowMemo>();
        }

        /// <summary>
        /// Called after loading or attaching the form; until then the lookups through ParentProject
        /// return null and the filter, sort and serialization code cannot reach the project.
        /// </summary>
        public void SetupParent(ProjectInfo parent)
        {
            ParentProject = parent;
            // A null parent also clears the Rollbacker, so the form and its children stop
            // recording changes.
            Rollbacker = parent?.Rollbacker;

            foreach (var e in RelationTableFilterColumns)
                e.SetupParent(this);
            foreach (var e in RelationTableSortColumns)
                e.SetupParent(this);
            foreach (var e in LayoutList)
                e.SetupParent(this);
            foreach (var e in ControlList)
                e.SetupParent(this);
            foreach (var e in FlowMemoList)
                e.SetupParent(this);
        }
        /// <summary>
        /// Clears the dirty state of the form and of every child in the five collections, matching
        /// what CheckDirty reads.
        /// </summary>
        protected internal override void MarkSaved()
        {
            base.MarkSaved();
            Util.MarkSaved(RelationTableFilterColumns);
            Util.MarkSaved(RelationTableSortColumns);
            Util.MarkSaved(LayoutList);
            Util.MarkSaved(ControlList);
            Util.MarkSaved(FlowMemoList);
        }
        /// <summary>
        /// The form counts as changed if its own properties or any child in the five collections
        /// changed.
        /// </summary>
        public override bool CheckDirty()
        {
            return IsDirty
                || Util.CheckDirty(RelationTableFilterColumns)
                || Util.CheckDirty(RelationTableSortColumns)
                || Util.CheckDirty(LayoutList)
                || Util.CheckDirty(ControlList)
                || Util.CheckDirty(FlowMemoList)
                ;
        }

        /// <summary>
        /// Subscribes the collections first, then finishes each child, and calls MarkSaved last so
        /// that the state reached during loading counts as the saved state.
        /// </summary>
        public override void FinishInitialization()
        {
            this.SubscribeObserver(RelationTableFilterColumns);
            this.SubscribeObserver(RelationTableSortColumns);
            this.SubscribeObserver(LayoutList);
            this.SubscribeObserver(ControlList);
            this.SubscribeObserver(FlowMemoList);

            foreach (var e in RelationTableFilterColumns)
                e.FinishInitialization();
            foreach (var e in RelationTableSortColumns)
                e.FinishInitialization();
            foreach (var e in LayoutList)
                e.FinishInitialization();
            foreach (var e in ControlList)
                e.FinishInitialization();
            foreach (var e in FlowMemoList)
                e.FinishInitialization();

            MarkSaved();
        }

        /// <summary>
        /// Eight bytes per control in ControlList order, in BitConverter's machine byte order;
        /// three controls give 24 bytes, control i at offset i * 8.
        /// </summary>
        public byte[] GetControlIdBytes()
        {
            var bytes = new byte[ControlList.Count * 8];
            for (var i = 0; i < ControlList.Count; ++i)
            {
                BitConverter.GetBytes(ControlList[i].UniId).CopyTo(bytes, i * 8);
            }

            return bytes;
        }

        /// <summary>
        /// Same layout as the control ids, using LayoutId; BinarySerialize writes only one id
        /// instead when it is given a single layout.
        /// </summary>
        public byte[] GetLayoutIdBytes()
        {
            var bytes = new byte[LayoutList.Count * 8];
            for (var i = 0; i < LayoutList.Count; ++i)
            {
                BitConverter.GetBytes(LayoutList[i].LayoutId).CopyTo(bytes, i * 8);
            }

            return bytes;
        }

        /// <summary>
        /// With a layout, the form block names only that layout and only that layout's block
        /// follows; without one, all layouts are listed and written.
        /// </summary>
        public void BinarySerialize(Stream stream, FormLayout layout = null)
        {
            // The properties are gathered in a memory stream first so that WriteObject can write
            // them as the body of one form object.
            using (var ms = new MemoryStream())
            {
                ms.WriteProperty(UNIJID.FORM_CONTROL_ID_LIST, GetControlIdBytes());
                ms.WriteProperty(UNIJID.FORM_LAYOUT_ID_LIST, layout != null ? BitConverter.GetBytes(layout.LayoutId) : GetLayoutIdBytes());
                ms.WriteProperty(UNIJID.FORM_NAME, Name);
                // 0 when no table is linked and 1 otherwise; the table id itself is written next
                // even when it is 0.
                ms.WriteProperty(UNIJID.FORM_DATALINK_TYPE, RelationTableId == 0 ? (byte) 0 : (byte) 1);
                ms.WriteProperty(UNIJID.FORM_TABLE_ID, RelationTableId);
                // The filter and sort are written as finished text, so the column lists are
                // expanded against the table at this point.
                ms.WriteProperty(UNIJID.FORM_RELATION_TABLE_FILTER, GetFilterText(RelationTableId, RelationTableFilterType, RelationTableFilter, RelationTableFilterColumns));
                ms.WriteProperty(UNIJID.FORM_RELATION_TABLE_SORT, GetSortText(RelationTableId, RelationTableSortType, RelationTableSort, RelationTableSortColumns));
                ms.WriteProperty(UNIJID.FORM_INSERTABLE, FormFlagInsertable);
                ms.WriteProperty(UNIJID.FORM_UPDATE_DELAY, FormFlagUpdateDelay);
                ms.WriteProperty(UNIJID.FORM_OPEN_METHOD_ID, OpenMethodId);
                ms.WriteProperty(UNIJID.FORM_CLOSE_METHOD_ID, CloseMethodId);
                ms.WriteProperty(UNIJID.FORM_ROTATE_METHOD_ID, RotateMethodId);
                ms.WriteProperty(UNIJID.FORM_BACK_KEY_METHOD_ID, BackKeyMethodId);
                // The header holds the form's UniId, the value 1 and the form's position in the
                // project.
                stream.WriteObject(UNIJID.FORM, UniId, 1, ParentProject.IndexOf(this), ms);
            }

            // Control blocks follow the form block, then the layout blocks, in the same order as
            // the id lists written above.
            foreach (var control in ControlList)
                control.BinarySerialize(stream);
            if (layout != null)
                layout.BinarySerialize(stream);
            else foreach (var l in LayoutList)
                    l.BinarySerialize(stream);
        }

        /// <summary>
        /// Returns the topmost control at the point in the active layout, or null when there is no
        /// active layout or nothing is hit.
        /// </summary>
        public UniControl GetControl(double x, double y)
        {
            var layout = ActiveLayout;
            if (layout == null) return null;

            var overlapping = new List<long>();
            var controlLayoutList = layout.ControlLayoutList;
            var clCount = layout.ControlLayoutList.Count;
            // Collects the ModelId of every control layout whose area contains the point, passing
            // true to IsInsideControl; the order of this list does not matter because it is only
            // checked with Contains.
            for (int j = clCount-1; j >= 0; j--)
            {
                var l = controlLayoutList[j];
                if (l.IsInsideControl(x, y, true))
                {
                    overlapping.Add(l.ModelId);
                }
            }

            if (overlapping.Count == 0) return null;

            // Scanning ControlList from the end means that, of several overlapping controls, the
            // one latest in the list is returned.
            for (var i = ControlList.Count - 1; i >= 0; --i)
            {
                if (overlapping.Contains(ControlList[i].UniId)) return ControlList[i];
            }
            return null;
        }

        /// <summary>
        /// Paints the given layout of this form into the bitmap's back buffer, at the layout's full
        /// width and height and a scale of 1.0.
        /// </summary>
        public void InvalidateForm(WriteableBitmap bitmap, FormLayout layout)
        {
            if (layout == null) return;
            WindowsRosetta.Rebind(bitmap.BackBuffer, layout.Width, layout.Height, 1.0);

            // Only the given layout goes into the stream, and the renderer receives it under this
            // form's UniId before drawing.
            using (var ms = new MemoryStream())
            {
                BinarySerialize(ms, layout);
                DesignerRosetta.ImportFormBinary(UniId, ms.ToArray());
            }
            // Drawing happens between Lock and Unlock, and the dirty rectangle covers the whole
            // layout, so WPF refreshes the entire image.
            bitmap.Lock();
            WindowsRosetta.Draw(0);
            bitmap.AddDirtyRect(new Int32Rect(0, 0, layout.Width, layout.Height));
            bitmap.Unlock();
        }
        
        public WriteableBitmap GetImageBitmap(FormLayout layout)
        {
            WriteableBitmap writeableBitmap = null;
            if (layout != null)
            {
                // Bgr32 at 96 dpi, one pixel per unit of the layout's width and height. A null
                // layout returns null.
                writeableBitmap = new WriteableBitmap(layout.Width, layout.Height, 96, 96, PixelFormats.Bgr32, null);
                InvalidateForm(writeableBitmap, layout);
            }
            return writeableBitmap;
        }

        public WriteableBitmap GetImageBitmap(FormLayout layout, double dScale)
        {
            // A null layout gives a null bitmap, as the unscaled overload does.
            var bitmap = GetImageBitmap(layout);
            if (bitmap == null) return null;
            // Example: dScale 0.5 on a 400 by 800 layout gives a 200 by 400 image; the transformed
            // result is copied into a new WriteableBitmap.
            TransformedBitmap transformedBitmap = new TransformedBitmap();
            transformedBitmap.BeginInit();
            transformedBitmap.Source = bitmap;
            transformedBitmap.Transform = new ScaleTransform(dScale, dScale);
            transformedBitmap.EndInit();

            return new WriteableBitmap(transformedBitmap);
        }

        /// <summary>
        /// Nesting counter: two BeginUpdate calls and one EndUpdate still leave IsUpdating true.
        /// </summary>
        private int updateCount = 0;
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            // Extra EndUpdate calls never push the count below zero.
            if (updateCount > 0)
                updateCount--;
        }

        public Boolean IsUpdating { get { return updateCount > 0; } }

        /// <summary>
        /// Ids start at 1: 0 gives 0, 1 to the length of DEFAULT_COLORS pick DEFAULT_COLORS[id -
        /// 1], the next ids continue into THEMA_COLORS from index 0, and ids past both tables give
        /// 0.
        /// </summary>
        private static uint PaletteId2ARGB(byte paletteId)
        {
            uint argb = 0;
            if (paletteId <= 0)
            {
                argb = 0;
            }
            else if (paletteId <= DEFAULT_COLORS.Length)
            {
                argb = DEFAULT_COLORS[paletteId - 1];
            }
            else if (paletteId - DEFAULT_COLORS.Length <= THEMA_COLORS.Length)
            {
                argb = THEMA_COLORS[paletteId - DEFAULT_COLORS.Length - 1];
            }

            return argb;
        }
        /// <summary>
        /// Id 0 is never reported as taken; the search covers the form, its controls and its
        /// layouts through their own UniIdExists.
        /// </summary>
        public bool UniIdExists(long uniId)
        {
            if (uniId == 0) return false;
            if (uniId == UniId)
                return true;

            if (ControlList.Any(c => c.UniIdExists(uniId)))
                return true;
            if (LayoutList.Any(l => l.UniIdExists(uniId)))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the first name not used by any control in ControlList.
        /// </summary>
        string GenerateNewControlName(CONTROL_TYPE type, string originalName = null)
        {
            if (string.IsNullOrEmpty(originalName))
            {
                // Without a name the control type's description is used with numbers counting from
                // 1: if "Button1" is taken, "Button2" is returned.
                originalName = type.GetDescription();
                int n = 1;
                while (ControlList.Any(c => c.Name == originalName + n.ToString())) ++n;
                return originalName + n.ToString();
            }
            else
            {
                // With a name, the part matched by RenamePattern is removed and numbering starts
                // at 2, so a copy of "Label" becomes "Label2" if that is free.
                originalName = RenamePattern.Replace(originalName, string.Empty);
                int n = 2;
                while (ControlList.Any(c => c.Name == originalName + n.ToString())) ++n;
                return originalName + n.ToString();
            }
        }

        /// <summary>
        /// Gives pasted or copied controls new ids where the old ones are already used in the
        /// project, and puts them in a new group.
        /// </summary>
        public GroupSelection RenewUniId(IGrouping<long, GroupSelection.SelectedLayout> controls)
        {
            var project = ParentProject;

            long newGroupId = 0;
            // Key 0 means the controls were not grouped, so they stay ungrouped with GroupId 0;
            // any other key gets one new group id shared by all of them.
            if (controls.Key != 0)
            {
                newGroupId = Util.GenerateUniId();
            }

            var layouts = new List<GroupSelection.SelectedLayout>();
            foreach (var e in controls)
            {
                var control = e.Control;
                var layout = e.Layout;
                // Grid columns always get new ids, whether or not the control itself is renamed.
                foreach (var it in control.GridColumns)
                    it.ColumnId = Util.GenerateUniId();

                if (project.UniIdExists(layout.LayoutId))
                    layout.LayoutId = Util.GenerateUniId();
                // Searches the controls of every form in the project, not just this one, for the
                // same UniId.
                if (project.FormFiles.SelectMany(f => f.Value.ControlList).FirstOrDefault(c => c.UniId == control.UniId) != null)
                {
                    // A control of this form with no layout record in the active layout is
                    // returned with a null control and only its layout; otherwise it gets a new
                    // id, and the layout's ModelId follows it so the two still match.
                    if (control.ParentForm == this && !ActiveLayout.ControlLayoutList.Any(l => l.ModelId == control.UniId))
                        control = null;
                    else
                    {
                        control.UniId = Util.GenerateUniId();
                        layout.ModelId = control.UniId;
                    }
                }
                layout.GroupId = newGroupId;

                layouts.Add(new GroupSelection.SelectedLayout()
                {
                    Control = control,
                    Layout = layout
                });
            }
            return new GroupSelection()
            {
                GroupId = newGroupId,
                Layouts = layouts
            };
        }

        /// <summary>
        /// Null entries are skipped; each remaining control is named through
        /// GenerateNewControlName, which checks the names in ControlList.
        /// </summary>
        public void RenewName(IEnumerable<UniControl> controls)
        {
            foreach (var c in controls)
            {
                if (c != null)
                    c.Name = GenerateNewControlName(c.ControlType, c.Name);
            }
        }
    }
}
