/*
 * Copies a form and adds new controls, layouts and flow memos to it, and defines the nested models
 * for filter and sort columns, background brush patterns and per-size form layouts. Clone makes a
 * copy with fresh ids for the form, its layouts, controls, grid columns and memos, mapping each
 * old control id to one new id so every layout still matches its control. The Create methods build
 * a part, attach it with SetupParent so it takes the form's Rollbacker, and add it to the form's
 * lists. Every nested setter goes through SetProperty. FormLayout.BinarySerialize writes a
 * property block for the layout and then each of its control layouts.
 */
using Microsoft.WindowsAPICodePack.Shell;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Dorrafen;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        #region Properties
        /// <summary>
        /// Names of four properties: three are taken by nameof, so renaming those members updates
        /// this list, and "BackgroundColor" is a plain string that no rename will touch.
        /// </summary>
        internal static readonly string[] ObsoleteProperties = new string[]
        {
            nameof(Width), nameof(Height), "BackgroundColor", nameof(CustomBackgroundColor),
        };
        #endregion

        /// <summary>
        /// Returns a copy of the form that shares no collections with the source. The copy gets a
        /// new UniId, and so do its layouts, controls, their grid columns, control layouts and flow
        /// memos. The source's ActiveLayout must be one of its LayoutList entries, because the copy
        /// picks its active layout by the same index.
        /// </summary>
        public FormInfo Clone()
        {
            // MemberwiseClone is shallow, so until the collections below are replaced, the copy
            // and the source share every list.
            FormInfo cloned = (FormInfo)MemberwiseClone();

            // Filter and sort columns are copied element by element, so edits to the copy's
            // columns do not reach the source.
            cloned.RelationTableFilterColumns = new ObservableCollection<FilterColumn>(RelationTableFilterColumns.Select(i => i.Clone()));
            cloned.RelationTableSortColumns = new ObservableCollection<SortColumn>(RelationTableSortColumns.Select(i => i.Clone()));

            // These lists are filled in the loops and only become the copy's collections at the
            // end, after every part has its new id and parent.
            List<UniControl> newControlList = new List<UniControl>();
            List<FormLayout> newLayoutList = new List<FormLayout>();
            List<FlowMemo> newFlowMemoList = new List<FlowMemo>();

            cloned.UniId = Util.GenerateUniId();
            // Its controls get new ids too, the same new id in every layout, so that no control id
            // stands in two forms of the project.
            var newControlIds = ControlList.ToDictionary(c => c.UniId, c => Util.GenerateUniId());

            //██ControlList
            foreach (FormLayout layout in LayoutList)
            {
                // Layouts are copied in LayoutList order, so the copy's layout at index i matches
                // the source's layout at index i. The ActiveLayout lookup near the end relies on
                // this.
                FormLayout clonedLayout = layout.Clone();
                // The control layout list is emptied so the copy's entries come only from the
                // selection loop below.
                clonedLayout.ControlLayoutList = new ObservableCollection<ControlLayout>();
                clonedLayout.LayoutId = Util.GenerateUniId();
                // Parenting the empty layout reaches only its brush patterns. Entries added later
                // get SetupParent(clonedLayout) one at a time below.
                clonedLayout.SetupParent(cloned);
                newLayoutList.Add(clonedLayout);

                //██選択中のレイアウトごとにループする
                foreach (GroupSelection.SelectedLayout sel in ControlList
                    .Select(c => new GroupSelection.SelectedLayout(c, layout))
                    .GroupBy(sel => sel.Layout.ModelId)
                    .Select(sel => new GroupSelection(sel))
                    .ToList()
                    .SelectMany(g => g))
                {
                    //██要素ではなくレイアウトを指定した選択の場合はコントロールがnull
                    if (sel.Control != null)
                    {
                        // Controls are reparented to the copy as they are gathered, so they take
                        // the copy's Rollbacker. Grid column ids are renewed as a paste does.
                        sel.Control.UniId = newControlIds[sel.Control.UniId];
                        // A new ColumnId for each grid column, so no column id is shared with the
                        // source form's columns.
                        foreach (var column in sel.Control.GridColumns)
                            column.ColumnId = Util.GenerateUniId();
                        sel.Control.SetupParent(cloned);
                        newControlList.Add(sel.Control);
                    }
                    // The layout entry is remapped through the same dictionary as its control, so
                    // it points at the control's new id. For example, if control 10 became 57,
                    // every layout entry whose ModelId was 10 now reads 57.
                    sel.Layout.ModelId = newControlIds[sel.Layout.ModelId];
                    sel.Layout.LayoutId = Util.GenerateUniId();
                    sel.Layout.SetupParent(clonedLayout);
                    clonedLayout.ControlLayoutList.Add(sel.Layout);
                }
            }

            //██フローメモ
            foreach (FlowMemo memo in FlowMemoList)
            {
                // A memo is copied without its replies, because the reply list is replaced by an
                // empty one. It gets a new MemoId and is attached to the copy.
                FlowMemo clonedMemo = memo.Clone();
                clonedMemo.FlowMemoReplyList = new ObservableCollection<FlowMemoReply>();
                clonedMemo.MemoId = Util.GenerateUniId();
                clonedMemo.SetupParent(cloned);
                newFlowMemoList.Add(clonedMemo);
            }

            // These assignments end the sharing left by MemberwiseClone: the copy now holds its
            // own control, layout and memo collections.
            cloned.ControlList = new ObservableCollection<UniControl>(newControlList);
            cloned.LayoutList = new ObservableCollection<FormLayout>(newLayoutList);
            // IndexOf returns -1 when ActiveLayout is not in LayoutList, and the indexer then
            // throws ArgumentOutOfRangeException.
            cloned.ActiveLayout = cloned.LayoutList[LayoutList.IndexOf(ActiveLayout)];
            cloned.FlowMemoList = new ObservableCollection<FlowMemo>(newFlowMemoList);

            // RenewName runs last and is given only the gathered controls, after their ids and
            // parents are set.
            cloned.RenewName(newControlList);

            return cloned;
        }

        #region Functions
        /// <summary>
        /// Adds a control of the given type and returns it paired with its active layout. Every
        /// form layout gets its own copy of the new control's layout. Each copy has the requested
        /// size, but only the active layout's copy takes the requested position.
        /// </summary>
        public GroupSelection.SelectedLayout CreateControlAt(CONTROL_TYPE type, Rect position)
        {
            var control = new UniControl();

            control.ControlType = type;

            //██ コントロールに動的属性を埋める
            switch (type)
            {
                // Each case fills the type's defaults. TEXT, COMBO, ICON and SUBFORM get none
                // beyond what a new UniControl already has, and types with no case fall through
                // the switch unchanged.
                case CONTROL_TYPE.BUTTON:
                    control.ButtonType = UniControl.BUTTON_TYPE.PUSH;
                    control.DisplayRelationText = "ボタン";
                    break;
                case CONTROL_TYPE.LABEL:
                    control.DisplayRelationText = "ラベル";
                    break;
                // Grids and all calendar types are bound to table data. The month calendar uses a
                // shorter header format than the week, day and reserve calendars.
                case CONTROL_TYPE.GRID:
                    control.RelationDataType = UniControl.RELATION_DATA_TYPE.TABLE;
                    control.GridRowCount = 12;
                    break;
                case CONTROL_TYPE.CHECK:
                    control.CheckTrueValue = "1";
                    control.CheckFalseValue = "0";
                    control.LabelText = "チェック";
                    break;
                case CONTROL_TYPE.RADIO:
                    control.CheckTrueValue = "1";
                    control.CheckFalseValue = "0";
                    control.LabelText = "ラジオ";
                    break;
                // A new slider runs up to 100 with a step quantity of 1.
                case CONTROL_TYPE.SLIDER:
                    control.SliderMax = 100;
                    control.SliderQuantity = 1;
                    break;
                case CONTROL_TYPE.CALENDAR_MONTH:
                    control.CalendarHeaderFormat = "Y.M";
                    control.RelationDataType = UniControl.RELATION_DATA_TYPE.TABLE;
                    break;
                case CONTROL_TYPE.CALENDAR_WEEK:
                case CONTROL_TYPE.CALENDAR_DAY:
                case CONTROL_TYPE.CALENDAR_WEEK2:
                case CONTROL_TYPE.CALENDAR_RESERVE:
                    control.CalendarHeaderFormat = "Y.M.D";
                    control.RelationDataType = UniControl.RELATION_DATA_TYPE.TABLE;
                    break;
                case CONTROL_TYPE.DRAWVIEW:
                    control.DrawViewType = UniControl.DRAWVIEW_TYPE.RASTER;
                    break;
                case CONTROL_TYPE.TEXT:
                    break;
                case CONTROL_TYPE.COMBO:
                    break;
                case CONTROL_TYPE.ICON:
                    break;
                case CONTROL_TYPE.SUBFORM:
                    break;
            }

            // One template layout is sized from the requested rectangle and then cloned per form
            // layout, so every layout starts with the same width and height.
            var defaultLayout = ControlLayout.CreateDefaultLayout(control);
            defaultLayout.Width = position.Width;
            defaultLayout.Height = position.Height;

            // The control joins ControlList before GenerateNewControlName is called, so naming
            // runs with the new control already in the list.
            ControlList.Add(control);
            control.Name = GenerateNewControlName(type);

            foreach (var layout in LayoutList)
            {
                var currentLay = defaultLayout.Clone();
                // Each clone gets its own LayoutId, so the per-layout entries for one control
                // never share an id.
                currentLay.LayoutId = Util.GenerateUniId();
                currentLay.SetupParent(layout);
                // Only the layout the user is working in gets the requested Left and Top. The
                // other layouts keep the position the default layout gave. For example, a control
                // dropped at (100, 40) on the active layout of two keeps its default position on
                // the other.
                if (layout == ActiveLayout)
                {
                    currentLay.Left = position.Left;
                    currentLay.Top = position.Top;
                }

                layout.ControlLayoutList.Add(currentLay);
            }

            // The control is parented only after it is in ControlList and in every layout, and its
            // ActiveLayout is read after this call.
            control.SetupParent(this);
            return new GroupSelection.SelectedLayout { Control = control, Layout = control.ActiveLayout };
        }

        /// <summary>
        /// Adds a layout in which every existing control has an entry, sized like the control's
        /// current active layout but placed at the default position. The new layout is appended
        /// last, so it becomes the highest index in LayoutList.
        /// </summary>
        public FormLayout CreateFormLayout()
        {
            FormLayout newLayout = new FormLayout();

            foreach (var c in ControlList)
            {
                var cl = ControlLayout.CreateDefaultLayout(c);
                cl.Width = c.ActiveLayout.Width;
                cl.Height = c.ActiveLayout.Height;
                cl.SetupParent(newLayout);
                // ModelId ties the entry to its control by the control's UniId. This is the same
                // link that Clone remaps.
                cl.ModelId = c.UniId;

                newLayout.ControlLayoutList.Add(cl);
            }

            // SetupParent reaches every control layout already in the list, so the layout is fully
            // wired before it is appended to LayoutList; FinishInitialization then records its
            // later changes, as CreateMemo does for a memo.
            newLayout.SetupParent(this);
            newLayout.FinishInitialization();
            LayoutList.Add(newLayout);

            return newLayout;
        }

        /// <summary>
        /// フローメモを新規作成します。
        /// </summary>
        public FlowMemo CreateMemo()
        {
            FlowMemo newMemo = new FlowMemo();

            // The memo is parented and finished before it joins FlowMemoList, so it has the form's
            // Rollbacker before it appears in the list.
            newMemo.SetupParent(this);
            newMemo.FinishInitialization();
            FlowMemoList.Add(newMemo);

            return newMemo;
        }

        // ██デフォルト配色
        private static uint[] DEFAULT_COLORS =
        {
            0xFF7F7F7F, // 灰
            0xFFFF0000, // 赤
            0xFFFFC000, // 橙
            0xFFFFFF00, // 黄
            0xFF92D050, // 黄緑
            0xFF00B050, // 緑
            0xFF00B0F0, // 水色
            0xFF0070C0, // 青
            0xFF002060, // 紺
            0xFF7030A0, // 紫
        };
        // ██テーマ配色
        private static uint[] THEMA_COLORS =
        {
            0xFFFFFFFF, 0xFF000000, 0xFFE7E6E6, 0xFF44546A, 0xFF5B9BD5, 0xFFED7D31, 0xFFA5A5A5, 0xFFFFC000, 0xFF4472C4, 0xFF70AD47,
            0xFFF2F2F2, 0xFF7F7F7F, 0xFFD0CECE, 0xFFD6DCE4, 0xFFDEEBF6, 0xFFFBE5D5, 0xFFEDEDED, 0xFFFFF2CC, 0xFFD9E2F3, 0xFFE2EFD9,
            0xFFD8D8D8, 0xFF595959, 0xFFAEABAB, 0xFFADB9CA, 0xFFBDD7EE, 0xFFF7CBAC, 0xFFDBDBDB, 0xFFFEE599, 0xFFB4C6E7, 0xFFC5E0B3,
            0xFFBFBFBF, 0xFF3F3F3F, 0xFF757070, 0xFF8496B0, 0xFF9CC3E5, 0xFFF4B183, 0xFFC9C9C9, 0xFFFFD965, 0xFF8EAADB, 0xFFA8D08D,
            0xFFA5A5A5, 0xFF262626, 0xFF3A3838, 0xFF323F4F, 0xFF2E75B5, 0xFFC55A11, 0xFF7B7B7B, 0xFFBF9000, 0xFF2F5496, 0xFF538135,
            0xFF7F7F7F, 0xFF0C0C0C, 0xFF171616, 0xFF222A35, 0xFF1E4E79, 0xFF833C0B, 0xFF525252, 0xFF7F6000, 0xFF1F3864, 0xFF375623,
        };
        /// <summary>
        /// Matches the run of digits at the end of a string, such as "12" in "Button12". It finds
        /// nothing when the string does not end in a digit.
        /// </summary>
        private static Regex RenamePattern { get; } = new Regex(@"\d+$");
        #endregion

        [Serializable]
        public class FilterColumn : RollbackableModel
        {
            /// <summary>
            /// The Description text of each operator is placed between the field name and the value
            /// by GetFilterText, so it must be valid in the filter expression. For example, LIKE
            /// carries its own surrounding spaces.
            /// </summary>
            public enum OPERATOR
            {
                [Description(" ")] NONE = 0,
                [Description("=")] EQ, [Description(">=")] GE, [Description("<=")] LE,
                [Description(">")] GT, [Description("<")] LT, [Description("!=")] NE,
                [Description(" LIKE ")] LIKE,
            }
            private long _ColumnId;
            [XmlAttribute]
            public long ColumnId
            {
                get => _ColumnId;
                set => SetProperty(v => _ColumnId = v, _ColumnId, value);
            }

            private OPERATOR _Opera;
            [XmlAttribute]
            public OPERATOR Opera
            {
                get => _Opera;
                set => SetProperty(v => _Opera = v, _Opera, value);
            }

            private string _Value;
            [XmlAttribute]
            public string Value
            {
                get => _Value;
                set => SetProperty(v => _Value = v, _Value, value);
            }

            private string _OrGroup;
            [XmlAttribute]
            public string OrGroup
            {
                get => _OrGroup;
                set => SetProperty(v => _OrGroup = v, _OrGroup, value);
            }

            /// <summary>
            /// Builds one condition as field name, operator text and value. It returns null when
            /// the table is null or has no field with ColumnId. For example, field Price with GE
            /// and "100" gives Price&gt;=100, while field Name with EQ and abc gives Name="abc".
            /// </summary>
            public string GetFilterText(TableInfo table)
            {
                TableInfo.FieldInfo fi = table?.GetField(ColumnId);
                if (fi == null)
                {
                    return null;
                }

                var sb = new StringBuilder(fi.PhysicalName);
                sb.Append(Opera.GetDescription());
                
                switch (Opera)
                {
                    // With NONE, the operator text is a single space and the value is appended
                    // raw, so whatever is in Value becomes part of the expression as written.
                    case OPERATOR.NONE:
                        sb.Append(Value);
                        break;
                    // LIKE always wraps the value in "%…%" and doubles any inner double quote, so
                    // ab"c becomes "%ab""c%". Value must not be null here, since Replace is called
                    // on it.
                    case OPERATOR.LIKE:
                        sb.Append("\"%").Append(Value.Replace("\"", "\"\"")).Append("%\"");
                        break;
                    default:
                        {
                            // Values that double.TryParse accepts under the current culture are
                            // left unquoted as numbers.
                            if (double.TryParse(Value, out double _))
                            {
                                sb.Append(Value);
                            }
                            else if (Value.Length >= 2
                                && ((Value.StartsWith("\"") && Value.EndsWith("\"")) || (Value.StartsWith("'") && Value.EndsWith("'"))))
                            {
                                sb.Append(Value);
                            }
                            else
                            {
                                // Anything else is quoted with inner double quotes doubled, so 'a
                                // (unmatched) becomes "'a". Value must not be null on this path,
                                // since Length and Replace are read from it.
                                sb.Append("\"").Append(Value.Replace("\"", "\"\"")).Append("\"");
                            }
                        }
                        break;
                }

                return sb.ToString();
            }

            /// <summary>
            /// The copy gets the four values through its setters but not the source's Rollbacker.
            /// SetupParent attaches one.
            /// </summary>
            public FilterColumn Clone()
            {
                return new FilterColumn
                {
                    ColumnId = this.ColumnId,
                    Opera = this.Opera,
                    OrGroup = this.OrGroup,
                    Value = this.Value,
                };
            }

            internal void SetupParent(FormInfo parent)
            {
                // A null parent leaves the column with no Rollbacker.
                Rollbacker = parent?.Rollbacker;
            }
        }

        [Serializable]
        public class SortColumn : RollbackableModel
        {
            public enum ORDER
            {
                ASC, DESC
            }

            private long _ColumnId;
            [XmlAttribute]
            public long ColumnId
            {
                get => _ColumnId;
                set => SetProperty(v => _ColumnId = v, _ColumnId, value);
            }

            private ORDER _Order;
            [XmlAttribute]
            public ORDER Order
            {
                get => _Order;
                set => SetProperty(v => _Order = v, _Order, value);
            }

            public SortColumn Clone()
            {
                // Only ColumnId and Order are copied. The copy has no Rollbacker until SetupParent
                // is called.
                return new SortColumn { ColumnId = this.ColumnId, Order = this.Order };
            }

            internal void SetupParent(FormInfo parent)
            {
                Rollbacker = parent?.Rollbacker;
            }
        }

        [Serializable]
        public class BrushPattern : RollbackableModel, IEquatable<BrushPattern>
        {
            private int _Color;
            [XmlAttribute]
            public int Color
            {
                get => _Color;
                set => SetProperty(v => _Color = v, _Color, value);
            }

            private short _Percent;
            [XmlAttribute]
            public short Percent
            {
                get => _Percent;
                set => SetProperty(v => _Percent = v, _Percent, value);
            }

            /// <summary>
            /// Number is XmlIgnore and is not part of Equals or GetHashCode, so two patterns
            /// differing only in Number count as equal.
            /// </summary>
            private int _Number;
            [XmlIgnore]
            public int Number
            {
                get { return _Number; }
                set { SetProperty(v => _Number = v, _Number, value); }
            }

            public BrushPattern()
            {
                Color = 0;
                Percent = 0;
            }

            /// <summary>
            /// Compares two pattern lists position by position, so the same patterns in a different
            /// order are unequal. Two references to the same list, or two nulls, are equal. One
            /// null, or a difference in count, makes them unequal.
            /// </summary>
            private class PatternComparer : IEqualityComparer<ICollection<BrushPattern>>
            {
                public bool Equals(ICollection<BrushPattern> x, ICollection<BrushPattern> y)
                {
                    if (x == y)
                    {
                        return true;
                    }
                    else if (x == null || y == null)
                    {
                        return false;
                    }
                    else if (x.Count != y.Count)
                    {
                        return false;
                    }
                    else
                    {
                        return x.Zip(y, (a, b) => (a, b)).All(tpl => tpl.a.Equals(tpl.b));
                    }
                }

                public int GetHashCode(ICollection<BrushPattern> obj)
                {
                    // The XOR of the element hashes ignores order, which still agrees with the
                    // ordered Equals, since equal lists hold equal elements. Equal pairs cancel
                    // out, so [A, A] hashes to 0.
                    return obj.Aggregate(0, (h, p) => h ^ p.GetHashCode());
                }
            }

            public static IEqualityComparer<ICollection<BrushPattern>> CollectionComparer { get; }
                = new PatternComparer();

            public BrushPattern Clone()
            {
                // All fields, including those of the base class, are copied as they stand.
                return MemberwiseClone() as BrushPattern;
            }

            internal void SetupParent(FormLayout parent)
            {
                Rollbacker = parent?.Rollbacker;
            }

            public bool Equals(BrushPattern other)
            {
                // Only Color and Percent decide equality, and GetHashCode below uses the same two
                // values.
                return Color == other.Color && Percent == other.Percent;
            }
            public override int GetHashCode()
            {
                return Color.GetHashCode() ^ Percent.GetHashCode();
            }
        }

        /// <summary>
        /// How a background's brush patterns are laid: none, a linear gradation in one of four
        /// directions, or a radial one. Stored as a byte.
        /// </summary>
        public enum BRUSH_DIRECTION : byte
        {
            /// <summary>
            /// BinarySerialize stores the direction as (byte)BrushDirection, so these values are
            /// numbered 0 to 5 by their order, and reordering them changes what stored data means.
            /// </summary>
            NONE,
            Horizontal,
            Vertical,
            DiagonalUpperRight,
            DiagonalLowerRight,
            Radial,
        }

        /// <summary>
        /// Holds a color value and a brush direction, each changed through SetProperty. Its
        /// lower-case members carry no XML attributes.
        /// </summary>
        public class ColorParam : RollbackableModel
        {
            private int _color;
            public int color
            {
                get => _color;
                set => SetProperty(v => _color = v, _color, value);
            }
            private BRUSH_DIRECTION _brushDirection;
            public BRUSH_DIRECTION brushDirection
            {
                get => _brushDirection;
                set => SetProperty(v => _brushDirection = v, _brushDirection, value);
            }
        }

        [XmlRoot("FormLayout")]
        public partial class FormLayout : RollbackableModel
        {
            /// <summary>
            /// ParentForm is not written to XML. SetupParent sets it, and ModelId and
            /// BinarySerialize read it.
            /// </summary>
            private FormInfo _ParentForm;
            [XmlIgnore]
            public FormInfo ParentForm
            {
                get => _ParentForm;
                set => SetProperty(v => _ParentForm = v, _ParentForm, value);
            }

            private long _LayoutId;
            [XmlAttribute]
            public long LayoutId
            {
                get => _LayoutId;
                set => SetProperty(v => _LayoutId = v, _LayoutId, value);
            }

            [XmlIgnore]
            public long ModelId => ParentForm?.UniId ?? 0;

            [XmlIgnore]
            public string Name => LayoutId == 0 ? string.Empty : $"{Width}x{Height}";

            private short _Width;
            [XmlAttribute]
            public short Width
            {
                get => _Width;
                // Width is kept in 1..9999, so 0 is stored as 1 and 12000 as 9999. Height below
                // uses the same clamp.
                set => SetProperty(v => _Width = v, _Width, Math.Min(Math.Max(value, (short)1), (short)9999));
            }
            private short _Height;
            [XmlAttribute]
            public short Height
            {
                get => _Height;
                set => SetProperty(v => _Height = v, _Height, Math.Min(Math.Max(value, (short)1), (short)9999));
            }

            private int _BackgroundColor;
            [XmlAttribute]
            public int BackgroundColor
            {
                get => _BackgroundColor;
                set => SetProperty(v => _BackgroundColor = v, _BackgroundColor, value);
            }

            private byte[] _PictImage;
            [XmlElement(DataType = "base64Binary")]
            public byte[] PictImage
            {
                get => _PictImage;
                set => SetProperty(v => _PictImage = v, _PictImage, value);
            }
            private PICT_ALIGN_TYPE _PictAlign;
            [XmlAttribute]
            public PICT_ALIGN_TYPE PictAlign
            {
                get => _PictAlign;
                set => SetProperty(v => _PictAlign = v, _PictAlign, value);
            }

            private BRUSH_DIRECTION _BrushDirection;
            [XmlAttribute]
            public BRUSH_DIRECTION BrushDirection
            {
                get => _BrushDirection;
                set => SetProperty(v => _BrushDirection = v, _BrushDirection, value);
            }

            private ObservableCollection<BrushPattern> _BrushPatternList;
            [XmlElement("BrushPattern")]
            public ObservableCollection<BrushPattern> BrushPatternList
            {
                get => _BrushPatternList;
                set => SetProperty(ref _BrushPatternList, value);
            }

            private byte[] _TransParentImage;
            /// <summary>
            /// Not written to XML, but BinarySerialize does write it.
            /// </summary>
            [XmlIgnore]
            public byte[] TransParentImage
            {
                get => _TransParentImage;
                set => SetProperty(v => _TransParentImage = v, _TransParentImage, value, false);
            }

            private ObservableCollection<ControlLayout> _ControlLayoutList;
            [XmlElement("ControlLayout")]
            public ObservableCollection<ControlLayout> ControlLayoutList
            {
                get => _ControlLayoutList;
                set => SetProperty(ref _ControlLayoutList, value);
            }

            private WriteableBitmap _Thumbnail;
            /// <summary>
            /// The thumbnail is not written by either the XML attributes or BinarySerialize.
            /// </summary>
            [XmlIgnore]
            public WriteableBitmap Thumbnail
            {
                get { return _Thumbnail; }
                set { SetProperty(v => _Thumbnail = v, _Thumbnail, value); }
            }

            /// <summary>
            /// Gives a new layout its own id, a 540 by 960 white background with no picture or
            /// brush, and empty lists, so SetupParent and FinishInitialization can iterate without
            /// null checks.
            /// </summary>
            public FormLayout()
            {
                LayoutId = Util.GenerateUniId();
                Width = 540;
                Height = 960;
                BackgroundColor = System.Windows.Media.Colors.White.ToArgb();
                PictImage = null;
                PictAlign = PICT_ALIGN_TYPE.NONE;
                BrushDirection = BRUSH_DIRECTION.NONE;
                TransParentImage = null;
                ControlLayoutList = new ObservableCollection<ControlLayout>();
                BrushPatternList = new ObservableCollection<BrushPattern>();
            }

            /// <summary>
            /// Marks the layout and every brush pattern and control layout as saved, and CheckDirty
            /// below reports a change in any of them.
            /// </summary>
            protected internal override void MarkSaved()
            {
                base.MarkSaved();

                Util.MarkSaved(BrushPatternList);
                Util.MarkSaved(ControlLayoutList);
            }
            public override bool CheckDirty()
            {
                return IsDirty || Util.CheckDirty(BrushPatternList)
                    || Util.CheckDirty(ControlLayoutList);
            }
            /// <summary>
            /// Subscribes to changes in both lists, finishes each child, and then marks everything
            /// saved, so the state after loading or creation counts as unchanged. The children are
            /// finished before MarkSaved so their start-up changes are cleared too.
            /// </summary>
            public override void FinishInitialization()
            {
                this.SubscribeObserver(ControlLayoutList);
                this.SubscribeObserver(BrushPatternList);

                foreach (var cl in ControlLayoutList)
                {
                    cl.FinishInitialization();
                }
                foreach (var bp in BrushPatternList)
                {
                    bp.FinishInitialization();
                }

                MarkSaved();
            }

            /// <summary>
            /// Gives the layout and each of its current control layouts and brush patterns the
            /// parent's Rollbacker. Entries added after this call need their own SetupParent, as
            /// Clone does with each control layout.
            /// </summary>
            public void SetupParent(FormInfo parent)
            {
                ParentForm = parent;
                Rollbacker = parent?.Rollbacker;
                foreach (ControlLayout lay in ControlLayoutList)
                {
                    lay.SetupParent(this);
                }
                foreach (var p in BrushPatternList)
                {
                    p.SetupParent(this);
                }
            }

            /// <summary>
            /// Packs each control layout's LayoutId as 8 bytes in list order, in BitConverter's
            /// byte order. For example, three entries give 24 bytes, with the second id at offset
            /// 8.
            /// </summary>
            private byte[] GetControlLayoutIdBytes()
            {
                var layoutIdBytes = new byte[ControlLayoutList.Count * sizeof(long)];
                for (int i = 0; i < ControlLayoutList.Count; i++)
                {
                    BitConverter.GetBytes(ControlLayoutList[i].LayoutId).CopyTo(layoutIdBytes, i * sizeof(long));
                }
                return layoutIdBytes;
            }

            /// <summary>
            /// Writes the layout as one object holding its LayoutId, the parent's UniId and its
            /// index in the parent's LayoutList, followed by each control layout as its own object.
            /// ParentForm must be set, since its UniId and LayoutList are read. A layout missing
            /// from that list is written with index -1.
            /// </summary>
            public void BinarySerialize(Stream stream)
            {
                using (var mstream = new MemoryStream())
                {
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_MODEL_ID, ModelId);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_CONTROL_ID_LIST, GetControlLayoutIdBytes());
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_WIDTH, Width);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_HEIGHT, Height);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_BACKGROUND_COLOR, BackgroundColor);

                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_BACKGROUND_PICT, PictImage);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_BACKGROUND_PICT_ALIGN, (byte)PictAlign);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_BACKGROUND_BRUSH_DIRECTION, (byte)BrushDirection);
                    mstream.WriteProperty(UNIJID.FORM_LAYOUT_TRANSPARENT_IMAGE, TransParentImage);
                    // Each brush pattern takes 8 bytes: Color as 4 bytes, then Percent as 2 bytes
                    // at offset 4, with the last 2 bytes left zero. For example, two patterns give
                    // 16 bytes, with the second color at 8 and its percent at 12. No block is
                    // written when the list is null.
                    if (BrushPatternList != null)
                    {
                        var bb = new byte[BrushPatternList.Count * 8];
                        for (int i = 0; i < BrushPatternList.Count; i++)
                        {
                            BitConverter.GetBytes(BrushPatternList[i].Color)
                                .CopyTo(bb, i * 8);
                            BitConverter.GetBytes(BrushPatternList[i].Percent)
                                .CopyTo(bb, i * 8 + sizeof(int));
                        }
                        mstream.WriteProperty(UNIJID.FORM_LAYOUT_BACKGROUND_BRUSH_PATTERNS, bb);
                    }

                    stream.WriteObject(UNIJID.FORM_LAYOUT, LayoutId,
                        ParentForm.UniId, ParentForm.LayoutList.IndexOf(this), mstream);
                }

                foreach (var c in ControlLayoutList)
                {
                    c.BinarySerialize(stream);
                }
            }

            /// <summary>
            /// Returns the first control layout in list order whose rectangle contains the point,
            /// edges included. A layout at Left 10 with Width 20 matches x from 10 to 30. Null
            /// entries are skipped, and null is returned when nothing matches.
            /// </summary>
            public ControlLayout GetControl(int x, int y)
            {
                foreach (ControlLayout layout in ControlLayoutList)
                {
                    if (layout != null && layout.Left <= x && x <= layout.Left + layout.Width
                        && layout.Top <= y && y <= layout.Top + layout.Height)
                    {
                        return layout;
                    }
                }
                return null;
            }

            /// <summary>
            /// Finds the first control layout whose position and size all equal the given values,
            /// or returns null. Unlike the point search above, it does not skip null entries.
            /// </summary>
            public ControlLayout GetControl(int left, int top, int width, int height)
            {
                foreach (ControlLayout ctrl in ControlLayoutList)
                {
                    if (ctrl.Left == left && ctrl.Top == top && ctrl.Width == width && ctrl.Height == height)
                    {
                        return ctrl;
                    }
                }
                return null;
            }
        }
    }
}
