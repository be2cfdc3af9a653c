/*
 * Describes one control placed on a form: its kind, data source, event method ids, text, grid,
 * flag and draw-view settings, persisted through XML serialisation. Most setters go through
 * RollbackableModel.SetProperty. Derived properties such as the flag booleans, Method or NextForm
 * either read bits of a stored byte or resolve a stored id against the parent form's project.
 * SetupParent must run before any lookup through ParentForm or the rollbacker.
 * FinishInitialization then subscribes to the four nested lists, initialises their items and marks
 * everything saved. Clone, MarkSaved and CheckDirty each walk the same four lists: the three
 * filter-column lists and GridColumns.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel {
    public partial class FormInfo : RollbackableModel, IUniObject {
        [Serializable]
        [XmlRoot("Control")]
        public partial class UniControl : RollbackableModel {

            /// <summary>
            /// XmlIgnore keeps this back reference out of the file, so it is null after loading
            /// until SetupParent sets it. Until then every lookup below that starts at ParentForm
            /// yields null.
            /// </summary>
            [XmlIgnore]
            public FormInfo ParentForm {
                get { return _ParentForm; }
                set { SetProperty(val => _ParentForm = val, _ParentForm, value, true, "ParentForm"); }
            }

            #region [タグ]UniId
            /// <summary>
            /// ActiveLayout and GetControlLayoutIdBytes find this control's layouts by comparing
            /// their ModelId with this value. The constructor assigns a fresh id, which a loaded
            /// XML attribute then replaces.
            /// </summary>
            [XmlAttribute]
            public long UniId {
                get { return _UniId; }
                set { SetProperty(val => _UniId = val, _UniId, value, true, "UniId"); }
            }
            #endregion

            #region [タグ]Type
            [XmlIgnore]
            public CONTROL_TYPE ControlType {
                get { return _ControlType; }
                set { SetProperty(val => _ControlType = val, _ControlType, value, true, "ControlType"); }
            }

            /// <summary>
            /// Computed from ControlType through GetDescription on every read and never stored.
            /// </summary>
            [XmlIgnore]
            public string ControlTypeName {
                get { return ControlType.GetDescription(); }
            }

            /// <summary>
            /// Only LABEL gives true; every other control type reads as not rotatable.
            /// </summary>
            [XmlIgnore]
            public bool IsRotateable {
                get {
                    return (ControlType == CONTROL_TYPE.LABEL);
                }
            }

            /// <summary>
            /// ControlType reaches XML as a number under the attribute name ControlType. Reading
            /// casts that number straight back to CONTROL_TYPE without checking that it names a
            /// defined member.
            /// </summary>
            [XmlAttribute("ControlType")]
            public short ControlTypeShort {
                get { return (short)ControlType; }
                set { ControlType = (CONTROL_TYPE)value; }
            }
            #endregion

            #region [タグ]Name
            [XmlAttribute]
            public string Name {
                get { return _Name; }
                set { SetProperty(val => _Name = val, _Name, value, true, "Name"); }
            }
            #endregion

            #region [タグ]ExcelembValue
            [XmlAttribute]
            public string ExcelembValue {
                get { return _ExcelembValue; }
                set { SetProperty(val => _ExcelembValue = val, _ExcelembValue, value, true, "ExcelembValue"); }
            }
            #endregion

            #region [データリレーション]DataRelation.Type
            /// <summary>
            /// Unlike ControlType, this enum is written by XmlSerializer under its member name,
            /// TEXT or TABLE.
            /// </summary>
            [XmlAttribute]
            public RELATION_DATA_TYPE RelationDataType {
                get { return _RelationDataType; }
                set { SetProperty(val => _RelationDataType = val, _RelationDataType, value, true, "RelationDataType"); }
            }

            #endregion

            #region [描画ビュー]DrawView.Type
            [XmlAttribute]
            public DRAWVIEW_TYPE DrawViewType {
                get { return _DrawViewType; }
                set { SetProperty(val => _DrawViewType = val, _DrawViewType, value, true, "DrawViewType"); }
            }

            #endregion

            #region [データリレーション]DataRelation.TableId
            /// <summary>
            /// Setting this id directly, as XML loading does, changes only the id. Grid columns are
            /// regenerated only through the DisplayRelationTable setter.
            /// </summary>
            [XmlAttribute]
            public long DisplayRelationTableId {
                get { return _DisplayRelationTableId; }
                set { SetProperty(val => _DisplayRelationTableId = val, _DisplayRelationTableId, value, true, "DisplayRelationTableId"); }
            }

            /// <summary>
            /// Resolved on each read; null when there is no parent form, no project, or no table
            /// with this id, for example when the id is 0.
            /// </summary>
            [XmlIgnore]
            public TableInfo DisplayRelationTable {
                get {
                    return ParentForm?.ParentProject?.GetTable(DisplayRelationTableId)?.Value;
                }
                set {
                    // Assigning null stores id 0, which then clears a grid's columns without
                    // adding any.
                    SetRelationTable(value?.UniId ?? 0);
                }
            }

            /// <summary>
            /// Acts only when the id really changes, so reassigning the current table keeps
            /// hand-edited columns. The new id is stored before the lookup below, because
            /// DisplayRelationTable reads it back.
            /// </summary>
            private void SetRelationTable(long tableId) {
                if (this.DisplayRelationTableId != tableId) {
                    this.DisplayRelationTableId = tableId;
                    // Without a parent form, or while the form reports IsUpdating, only the id
                    // changes and the existing columns stay as they were.
                    if (ParentForm != null && !ParentForm.IsUpdating) {
                        // テーブル変更時、GRIDならDisplayRelationTable設定時にグリッドカラムを出力する
                        if (ControlType == CONTROL_TYPE.GRID) {
                            // All current columns are discarded, including their widths and
                            // formats.
                            GridColumns.Clear();
                            var table = DisplayRelationTable;
                            if (table != null) {
                                // GridRowHeader must already be set when the table is chosen;
                                // toggling it later adds or removes no index column here.
                                if (GridRowHeader) {
                                    //indexを追加
                                    var col = new GridColumn();
                                    GridColumns.Add(col);
                                }

                                // One column per field in FieldList order. A table with three
                                // fields and GridRowHeader on gives four columns: the index
                                // column, then the three field columns, each with a new ColumnId.
                                foreach (var f in table.FieldList) {
                                    GridColumn col = new GridColumn();
                                    col.FieldId = f.UniId;
                                    col.Width = 0;
                                    GridColumns.Add(col);
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region [データリレーション]DataRelation.FieldId
            [XmlAttribute]
            public long DisplayRelationFieldId {
                get { return _DisplayRelationFieldId; }
                set { SetProperty(val => _DisplayRelationFieldId = val, _DisplayRelationFieldId, value, true, "DisplayRelationFieldId"); }
            }
            #endregion

            #region [データリレーション]DataRelation.TableFilterType
            [XmlAttribute]
            public byte RelationTableFilterType {
                get { return _RelationTableFilterType; }
                set { SetProperty(val => _RelationTableFilterType = val, _RelationTableFilterType, value, true, "RelationTableFilterType"); }
            }
            #endregion

            #region [データリレーション]DataRelation.TableFilter
            [XmlAttribute]
            public string RelationTableFilter {
                get { return _RelationTableFilter; }
                set { SetProperty(val => _RelationTableFilter = val, _RelationTableFilter, value, true, "RelationTableFilter"); }
            }
            #endregion

            #region [データリレーション]DataRelation.TableFilterColumns
            /// <summary>
            /// Written as repeated RelationTableFilterColumn child elements. The constructor starts
            /// it empty, and SetupParent, Clone, MarkSaved, CheckDirty and FinishInitialization
            /// each enumerate it.
            /// </summary>
            [XmlElement("RelationTableFilterColumn")]
            public ObservableCollection<FilterColumn> RelationTableFilterColumns {
                get { return _RelationTableFilterColumns; }
                set { SetProperty(ref _RelationTableFilterColumns, value); }
            }
            #endregion

            #region [描画とテキスト入力]Text.DisplayText
            /// <summary>
            /// Besides its own change, the setter raises IsChecked so anything bound to it re-reads
            /// when this text changes.
            /// </summary>
            [XmlAttribute]
            public string DisplayRelationText {
                get { return _DisplayRelationText; }
                set {
                    SetProperty(val => {
                        _DisplayRelationText = val;
                        RaisePropertyChanged("IsChecked");
                    }, _DisplayRelationText, value, true, "DisplayRelationText");
                }
            }
            #endregion

            #region [描画とテキスト入力]Text.FormatText
            [XmlAttribute]
            public string FormatText {
                get { return _FormatText; }
                set { SetProperty(val => _FormatText = val, _FormatText, value, true, "FormatText"); }
            }
            #endregion

            #region [タグ]MethodId
            /// <summary>
            /// 0 means no method; the Method setter writes 0 when given null.
            /// </summary>
            [XmlAttribute]
            public long MethodId {
                get { return _MethodId; }
                set { SetProperty(val => _MethodId = val, _MethodId, value, true, "MethodId"); }
            }

            /// <summary>
            /// Looked up by id on every read. If the method leaves the project, this returns null
            /// while MethodId keeps the old number.
            /// </summary>
            [XmlIgnore]
            public MethodInfo Method {
                get { return ParentForm?.ParentProject?.GetMethod(MethodId)?.Value; }
                set { MethodId = value?.UniId ?? 0; }
            }
            #endregion

            #region [タグ]LongPressMethodId
            [XmlAttribute]
            public long LongPressMethodId {
                get { return _LongPressMethodId; }
                set { SetProperty(val => _LongPressMethodId = val, _LongPressMethodId, value, true, "LongPressMethodId"); }
            }

            /// <summary>
            /// Same lookup and null-to-0 rule as Method, applied to LongPressMethodId.
            /// </summary>
            [XmlIgnore]
            public MethodInfo LongPressMethod {
                get { return ParentForm?.ParentProject?.GetMethod(LongPressMethodId)?.Value; }
                set { LongPressMethodId = value?.UniId ?? 0; }
            }
            #endregion

            #region [タグ]DownTimingMethodId
            [XmlAttribute]
            public long DownTimingMethodId {
                get { return _DownTimingMethodId; }
                set { SetProperty(val => _DownTimingMethodId = val, _DownTimingMethodId, value, true, "DownTimingMethodId"); }
            }
            #endregion

            #region [タグ]DownTimingMethodId
            /// <summary>
            /// Same lookup and null-to-0 rule as Method, applied to DownTimingMethodId.
            /// </summary>
            [XmlIgnore]
            public MethodInfo DownTimingMethod {
                get { return ParentForm?.ParentProject?.GetMethod(DownTimingMethodId)?.Value; }
                set { DownTimingMethodId = value?.UniId ?? 0; }
            }
            #endregion

            #region [画面遷移]Form.NextFormId
            [XmlAttribute]
            public long NextFormId {
                get { return _NextFormId; }
                set { SetProperty(val => _NextFormId = val, _NextFormId, value, true, "NextFormId"); }
            }

            /// <summary>
            /// Resolved through the project's GetForm. An unknown or zero NextFormId reads as null,
            /// and assigning null writes 0.
            /// </summary>
            [XmlIgnore]
            public FormInfo NextForm {
                get { return ParentForm?.ParentProject?.GetForm(NextFormId)?.Value; }
                set { NextFormId = value?.UniId ?? 0; }
            }

            #endregion

            #region [タグ]ButtonType
            /// <summary>
            /// Holds a BUTTON_TYPE constant; the field's default 0 equals BUTTON_TYPE.PUSH.
            /// </summary>
            [XmlAttribute]
            public byte ButtonType {
                get { return _ButtonType; }
                set { SetProperty(val => _ButtonType = val, _ButtonType, value, true, "ButtonType"); }
            }
            #endregion

            #region [Mini Grid]
            [XmlAttribute]
            public short GridRowCount {
                get { return _GridRowCount; }
                set { SetProperty(val => _GridRowCount = val, _GridRowCount, value, true, "GridRowCount"); }
            }

            /// <summary>
            /// Stored separately from GridRowCount; neither setter updates the other, so both must
            /// be kept consistent by whoever sets them.
            /// </summary>
            [XmlAttribute]
            public double GridRowCountD {
                get { return _GridRowCountD; }
                set { SetProperty(val => _GridRowCountD = val, _GridRowCountD, value, true, "GridRowCountD"); }
            }

            /// <summary>
            /// Rebuilt wholesale by SetRelationTable when a grid's table changes, and searched by
            /// UniIdExists for column ids.
            /// </summary>
            [XmlElement("GridColumn")]
            public ObservableCollection<GridColumn> GridColumns {
                get { return _GridColumns; }
                set { SetProperty(ref _GridColumns, value); }
            }

            /// <summary>
            /// Bit field behind GridColHeader (0x01), GridRowHeader (0x02) and GridRowSelect
            /// (0x04). The setter raises all three names, so bindings to the booleans follow even a
            /// direct write of the byte.
            /// </summary>
            [XmlAttribute]
            public byte GridOption {
                get { return _GridOption; }
                set { SetProperty(val => {
                        _GridOption = val;
                        RaisePropertyChanged("GridColHeader");
                        RaisePropertyChanged("GridRowHeader");
                        RaisePropertyChanged("GridRowSelect");
                    }, _GridOption, value, true, "GridOption"); }
            }

            [XmlIgnore]
            public bool GridColHeader {
                get {
                    return ((GridOption & 0x01) != 0);
                }
                set {
                    if (value) {
                        // Compound assignment on a byte casts back implicitly. Setting a bit
                        // leaves the others intact: 0x02 | 0x01 gives 0x03.
                        GridOption |= 0x01;
                    } else {
                        // The mask has only bit 0x01 off, so the other bits survive: 0x07 & 0xFE
                        // gives 0x06.
                        GridOption &= 0xFE;
                    }
                }
            }
            [XmlIgnore]
            public bool GridRowHeader {
                get {
                    return ((GridOption & 0x02) != 0);
                }
                set {
                    if (value) {
                        GridOption |= 0x02;
                    } else {
                        // 0x03 & 0xFD gives 0x01, leaving the column-header bit set.
                        GridOption &= 0xFD;
                    }
                }
            }
            [XmlIgnore]
            public bool GridRowSelect {
                get {
                    return ((GridOption & 0x04) != 0);
                }
                set {
                    if (value) {
                        GridOption |= 0x04;
                    } else {
                        // 0x07 & 0xFB gives 0x03, so both header bits stay on.
                        GridOption &= 0xFB;
                    }
                }
            }
            #endregion

            #region [タグ]TextInputType
            [XmlIgnore]
            public TEXT_INPUT_TYPE TextInputType {
                get { return _TextInputType; }
                set { SetProperty(val => _TextInputType = val, _TextInputType, value, true, "TextInputType"); }
            }
            /// <summary>
            /// TextInputType is written to XML as a byte under the name TextInputType. Loading
            /// casts the byte back to the enum without a range check.
            /// </summary>
            [XmlAttribute("TextInputType")]
            public byte TextInputTypeByte {
                get {
                    return (byte)TextInputType;
                }
                set {
                    TextInputType = (TEXT_INPUT_TYPE)value;
                }
            }
            #endregion

            #region [タグ]TextMaxLength
            [XmlAttribute]
            public short TextMaxLength {
                get { return _TextMaxLength; }
                set { SetProperty(val => _TextMaxLength = val, _TextMaxLength, value, true, "TextMaxLength"); }
            }

            [XmlAttribute]
            public MAX_LENGTH_UNIT TextMaxLengthUnit {
                get { return _TextMaxLengthUnit; }
                set { SetProperty(val => _TextMaxLengthUnit = val, _TextMaxLengthUnit, value, true, "TextMaxLengthUnit"); }
            }
            #endregion

            #region [タグ]TextPassword
            [XmlAttribute]
            public bool TextPassword {
                get { return _TextPassword; }
                set { SetProperty(val => _TextPassword = val, _TextPassword, value, true, "TextPassword"); }
            }
            #endregion

            #region [タグ]TextPopup
            [XmlAttribute]
            public bool TextPopup {
                get { return _TextPopup; }
                set { SetProperty(val => _TextPopup = val, _TextPopup, value, true, "TextPopup"); }
            }
            #endregion

            #region [タグ] UseSystemFontAndroid
            [XmlAttribute]
            public bool UseSystemFontAndroid {
                get { return _UseSystemFontAndroid; }
                set { SetProperty(val => _UseSystemFontAndroid = val, _UseSystemFontAndroid, value, true, "UseSystemFontAndroid"); }
            }
            #endregion

            #region [タグ]UseSystemFontiOS
            [XmlAttribute]
            public bool UseSystemFontiOS {
                get { return _UseSystemFontiOS; }
                set { SetProperty(val => _UseSystemFontiOS = val, _UseSystemFontiOS, value, true, "UseSystemFontiOS"); }
            }
            #endregion

            #region [タグ]UseSystemFontWindows
            [XmlAttribute]
            public bool UseSystemFontWindows {
                get { return _UseSystemFontWindows; }
                set { SetProperty(val => _UseSystemFontWindows = val, _UseSystemFontWindows, value, true, "UseSystemFontWindows"); }
            }
            #endregion

            #region [タグ]TextSuffix
            /// <summary>
            /// Holds hexadecimal text, two digits per character; GetSuffix turns it into the
            /// characters themselves.
            /// </summary>
            [XmlAttribute]
            public string TextSuffix {
                get { return _TextSuffix; }
                set { SetProperty(val => _TextSuffix = val, _TextSuffix, value, true, "TextSuffix"); }
            }
            #endregion

            #region [タグ]TextSuffixOption
            /// <summary>
            /// Written to XML by enum member name. TextSuffixOptionBool maps only KEEP_FOCUS and
            /// DEFAULT.
            /// </summary>
            [XmlAttribute]
            public TEXT_SUFFIX_OPTION TextSuffixOption {
                get { return _TextSuffixOption; }
                set { SetProperty(val => _TextSuffixOption = val, _TextSuffixOption, value, true, "TextSuffixOption"); }
            }
            /// <summary>
            /// Any member other than KEEP_FOCUS reads as false. Writing false always stores
            /// DEFAULT, so another stored member is lost once this is set.
            /// </summary>
            [XmlIgnore]
            public bool TextSuffixOptionBool {
                get {
                    return TextSuffixOption == TEXT_SUFFIX_OPTION.KEEP_FOCUS;
                }
                set {
                    TextSuffixOption = value ? TEXT_SUFFIX_OPTION.KEEP_FOCUS : TEXT_SUFFIX_OPTION.DEFAULT;
                }
            }
            #endregion

            /// <summary>
            /// Decodes TextSuffix two hex digits at a time, one character per pair. For example,
            /// "4142" gives "AB". A null or empty TextSuffix gives an empty string, not null.
            /// </summary>
            public string GetSuffix() {
                try {
                    StringBuilder rtn = new StringBuilder();
                    if (TextSuffix != null && TextSuffix.Length > 0) {
                        for (int i = 0; i < TextSuffix.Length; i += 2) {
                            // An odd length makes the last Substring run past the end, and a
                            // non-hex pair makes ToInt32 throw. Either way the catch below returns
                            // null, so callers must handle both null and an empty string.
                            int code = Convert.ToInt32(TextSuffix.Substring(i, 2), 16);
                            // Two hex digits give at most 0xFF, so Convert.ToChar always gets a
                            // value in its range.
                            rtn.Append(Convert.ToChar(code).ToString());
                        }
                    }
                    return rtn.ToString();
                } catch {
                    return null;
                }

            }
            #region [タグ]TextDetectSuffixMethodId
            [XmlAttribute]
            public long TextDetectSuffixMethodId {
                get { return _TextDetectSuffixMethodId; }
                set { SetProperty(val => _TextDetectSuffixMethodId = val, _TextDetectSuffixMethodId, value, true, "TextDetectSuffixMethodId"); }
            }

            /// <summary>
            /// Same lookup and null-to-0 rule as Method, applied to TextDetectSuffixMethodId.
            /// </summary>
            [XmlIgnore]
            public MethodInfo TextDetectSuffixMethod {
                get { return ParentForm?.ParentProject?.GetMethod(TextDetectSuffixMethodId)?.Value; }
                set { TextDetectSuffixMethodId = value?.UniId ?? 0; }
            }
            #endregion

            #region [タグ]ControlFlag
            /// <summary>
            /// Bit field behind the five ControlFlag booleans below. The setter raises each of
            /// their names, so writing the byte directly also refreshes bindings to them.
            /// </summary>
            [XmlAttribute]
            public byte ControlFlag {
                get { return _ControlFlag; }
                set { 
                    SetProperty(val => {
                        _ControlFlag = val;
                        RaisePropertyChanged("ControlFlagEnabled");
                        RaisePropertyChanged("ControlFlagVisible");
                        RaisePropertyChanged("ControlFlagRequired");
                        RaisePropertyChanged("ControlFlagMultiline");
                        RaisePropertyChanged("ControlFlagWrapping");
                    }, _ControlFlag, value, true, "ControlFlag");
                }
            }

            [XmlIgnore]
            public bool ControlFlagEnabled {
                // Bit 0x80. The constructor's 0xC0 turns this bit and the visible bit 0x40 on.
                get { return ((ControlFlag & 0x80) != 0); }
                set { if (value) {
                          ControlFlag = (byte)(ControlFlag | 0x80);
                        } else {
                          // ~0x80 is an int, so the result is cast back to byte. From 0xC0 this
                          // gives 0x40: visible but not enabled.
                          ControlFlag = (byte)(ControlFlag & ~0x80);
                        }}
            }

            [XmlIgnore]
            public bool ControlFlagVisible {
                // Bit 0x40, cleared with the same int-to-byte cast as the enabled bit.
                get { return ((ControlFlag & 0x40) != 0); }
                set { if (value) {
                        ControlFlag = (byte)(ControlFlag | 0x40);
                    } else {
                        ControlFlag = (byte)(ControlFlag & ~0x40);
                    } }
            }

            [XmlIgnore]
            public bool ControlFlagRequired {
                // Bit 0x01, the lowest bit; it does not touch the enabled and visible bits in the
                // high end of the byte.
                get { return ((ControlFlag & 0x01) != 0); }
                set { if (value) {
                        ControlFlag = (byte)(ControlFlag | 0x01);
                    } else {
                        ControlFlag = (byte)(ControlFlag & ~0x01);
                    } }
            }

            [XmlIgnore]
            public bool ControlFlagMultiline {
                // Bit 0x20. Setting it on a new control turns 0xC0 into 0xE0.
                get { return ((ControlFlag & 0x20) != 0); }
                set { if (value) {
                        ControlFlag = (byte)(ControlFlag | 0x20);
                    } else {
                        ControlFlag = (byte)(ControlFlag & ~0x20);
                    } }
            }

            [XmlIgnore]
            public bool ControlFlagWrapping {
                // Bit 0x10. Bits 0x08, 0x04 and 0x02 have no property here and keep whatever value
                // the byte holds.
                get { return ((ControlFlag & 0x10) != 0); }
                set { if (value) {
                        ControlFlag = (byte)(ControlFlag | 0x10);
                    } else {
                        ControlFlag = (byte)(ControlFlag & ~0x10);
                    } }
            }
            #endregion

            [XmlAttribute]
            public bool Ellipsis {
                get { return _Ellipsis; }
                set { SetProperty(val => _Ellipsis = val, _Ellipsis, value, true, "Ellipsis"); }
            }

            [XmlAttribute]
            public bool Bound {
                get { return _Bound; }
                set { SetProperty(val => _Bound = val, _Bound, value, true, "Bound"); }
            }

            #region [描画ビュー]DrawView
            /// <summary>
            /// Kept as text and passed unchanged into the JSON as penSize, so it appears there as a
            /// string.
            /// </summary>
            [XmlAttribute]
            public string DrawViewPenSize {
                get { return _DrawViewPenSize; }
                set { SetProperty(val => _DrawViewPenSize = val, _DrawViewPenSize, value, true, "DrawViewPenSize"); }
            }

            /// <summary>
            /// This and the flags down to DrawViewTrash appear in jsonEnvFromUniControl under short
            /// keys, for example shortButton and trash.
            /// </summary>
            [XmlAttribute]
            public bool DrawViewShort {
                get { return _DrawViewShort; }
                set { SetProperty(val => _DrawViewShort = val, _DrawViewShort, value, true, "DrawViewShort"); }
            }

            [XmlAttribute]
            public bool DrawViewHide {
                get { return _DrawViewHide; }
                set { SetProperty(val => _DrawViewHide = val, _DrawViewHide, value, true, "DrawViewHide"); }
            }

            [XmlAttribute]
            public bool DrawViewFinger {
                get { return _DrawViewFinger; }
                set { SetProperty(val => _DrawViewFinger = val, _DrawViewFinger, value, true, "DrawViewFinger"); }
            }

            [XmlAttribute]
            public bool DrawViewPen {
                get { return _DrawViewPen; }
                set { SetProperty(val => _DrawViewPen = val, _DrawViewPen, value, true, "DrawViewPen"); }
            }

            [XmlAttribute]
            public bool DrawViewGrab {
                get { return _DrawViewGrab; }
                set { SetProperty(val => _DrawViewGrab = val, _DrawViewGrab, value, true, "DrawViewGrab"); }
            }

            [XmlAttribute]
            public bool DrawViewZoom {
                get { return _DrawViewZoom; }
                set { SetProperty(val => _DrawViewZoom = val, _DrawViewZoom, value, true, "DrawViewZoom"); }
            }

            [XmlAttribute]
            public bool DrawViewTrash {
                get { return _DrawViewTrash; }
                set { SetProperty(val => _DrawViewTrash = val, _DrawViewTrash, value, true, "DrawViewTrash"); }
            }

            /// <summary>
            /// Built from the settings above each time the control is written, so it is neither
            /// saved nor recorded for undo.
            /// </summary>
            [XmlIgnore]
            public string DrawViewJsonEnv {
                get { return _DrawViewJsonEnv; }
                set { _DrawViewJsonEnv = value; }
            }

            /// <summary>
            /// The draw view's settings as the JSON object its page reads.
            /// </summary>
            public string jsonEnvFromUniControl() {
                // Builds an anonymous object, so the keys are exactly the lower-case names written
                // here. The type is cast to byte so it appears as a number, RASTER as 0.
                // Newtonsoft writes null strings such as an unset back image as JSON null.
                return Newtonsoft.Json.JsonConvert.SerializeObject(new {
                    type = (byte)DrawViewType,
                    backImage = DrawViewBackImage,
                    marker = DrawViewMarker,
                    palette = DrawViewPalette,
                    penSize = DrawViewPenSize,
                    shortButton = DrawViewShort,
                    hide = DrawViewHide,
                    finger = DrawViewFinger,
                    pen = DrawViewPen,
                    grab = DrawViewGrab,
                    zoom = DrawViewZoom,
                    trash = DrawViewTrash,
                });
            }
            #endregion

            #region [サブフォーム]Swipe
            /// <summary>
            /// Only the ids are kept; unlike MethodId, no property here resolves them to a
            /// MethodInfo.
            /// </summary>
            [XmlAttribute]
            public long SwipeDownMethodId {
                get { return _SwipeDownMethodId; }
                set { SetProperty(val => _SwipeDownMethodId = val, _SwipeDownMethodId, value, true, "SwipeDownMethodId"); }
            }

            [XmlAttribute]
            public long SwipeUpMethodId {
                get { return _SwipeUpMethodId; }
                set { SetProperty(val => _SwipeUpMethodId = val, _SwipeUpMethodId, value, true, "SwipeUpMethodId"); }
            }
            #endregion

            #region レイアウトと親
            /// <summary>
            /// This control's layout in the form's active layout, looked up on every read; null
            /// before SetupParent or when the active layout has none for it.
            /// </summary>
            [XmlIgnore]
            public ControlLayout ActiveLayout {
                get { return ParentForm?.ActiveLayout?.ControlLayoutList.FirstOrDefault(l => l.ModelId == UniId); }
            }

            /// <summary>
            /// Raised by the form when its active layout changes.
            /// </summary>
            public void NotifyActiveLayoutUpdate() {
                RaisePropertyChanged(nameof(ActiveLayout));
            }

            /// <summary>
            /// Eight bytes per layout id, one for this control in each form layout, in LayoutList
            /// order. A form layout without one for this control adds nothing.
            /// </summary>
            public byte[] GetControlLayoutIdBytes() {
                // ParentForm must be set first, or this line throws. Each form layout contributes
                // the first control layout whose ModelId equals UniId. With three form layouts,
                // two of which hold this control, the result is 16 bytes.
                var ids = ParentForm.LayoutList
                    .Select(l => l.ControlLayoutList.FirstOrDefault(cl => cl.ModelId == UniId))
                    .Where(cl => cl != null)
                    .Select(cl => cl.LayoutId)
                    .ToList();
                var bytes = new byte[ids.Count * 8];
                for (int i = 0; i < ids.Count; i++) {
                    // BitConverter writes each id in the machine's byte order, little-endian on
                    // common platforms. The second id fills bytes 8 to 15.
                    BitConverter.GetBytes(ids[i]).CopyTo(bytes, i * 8);
                }
                return bytes;
            }

            /// <summary>
            /// 0 never exists. The control's own id and its grid columns' ids are searched.
            /// </summary>
            public bool UniIdExists(long uniId) {
                if (uniId == 0) {
                    return false;
                }
                // Grid column ids count because they come from the same Util.GenerateUniId source
                // as control ids.
                return uniId == UniId || GridColumns.Any(c => c.ColumnId == uniId);
            }

            /// <summary>
            /// Rollbacker is copied from the form before the grid-column loop, because each column
            /// then takes this control's Rollbacker. Passing null clears ParentForm and Rollbacker.
            /// </summary>
            public void SetupParent(FormInfo parent) {
                ParentForm = parent;
                Rollbacker = parent?.Rollbacker;
                // Filter columns are given the form, while grid columns below are given this
                // control.
                foreach (var e in RelationTableFilterColumns)
                    e.SetupParent(parent);
                foreach (var e in LabelTableFilterColumns)
                    e.SetupParent(parent);
                foreach (var e in PlaceHolderTableFilterColumns)
                    e.SetupParent(parent);
                foreach (var e in GridColumns)
                    e.SetupParent(this);
            }

            /// <summary>
            /// A copy with the same id and its own lists.
            /// </summary>
            public UniControl Clone() {
                // MemberwiseClone shares ParentForm, Rollbacker and every scalar, including UniId.
                // The copy therefore matches the same control layouts through ActiveLayout.
                var cloned = (UniControl)MemberwiseClone();
                // Only the four lists are rebuilt, so adding or removing items in the copy leaves
                // the source's lists alone. Grid column clones keep their ColumnId.
                cloned.RelationTableFilterColumns = new ObservableCollection<FilterColumn>(RelationTableFilterColumns.Select(c => c.Clone()));
                cloned.LabelTableFilterColumns = new ObservableCollection<FilterColumn>(LabelTableFilterColumns.Select(c => c.Clone()));
                cloned.PlaceHolderTableFilterColumns = new ObservableCollection<FilterColumn>(PlaceHolderTableFilterColumns.Select(c => c.Clone()));
                cloned.GridColumns = new ObservableCollection<GridColumn>(GridColumns.Select(c => c.Clone()));
                return cloned;
            }

            /// <summary>
            /// A new control has its own id, is enabled and visible, and has empty texts, so that
            /// writing it never meets a null string.
            /// </summary>
            public UniControl() {
                UniId = Util.GenerateUniId();
                Name = "";
                // 0xC0 is 0x80 | 0x40, the bits read by ControlFlagEnabled and ControlFlagVisible.
                ControlFlag = 0xC0;
                DisplayRelationText = "";
                FormatText = "";
                LabelText = "";
                PlaceHolderText = "";
                ComboRelationText = "";
                CalendarGroupListText = "";
                // The four lists start empty instead of null. SetupParent, Clone, MarkSaved,
                // CheckDirty and FinishInitialization all enumerate them without null checks.
                RelationTableFilterColumns = new ObservableCollection<FilterColumn>();
                LabelTableFilterColumns = new ObservableCollection<FilterColumn>();
                PlaceHolderTableFilterColumns = new ObservableCollection<FilterColumn>();
                GridColumns = new ObservableCollection<GridColumn>();
            }

            /// <summary>
            /// Marks this control through the base class, then every item of the same four lists
            /// that CheckDirty inspects.
            /// </summary>
            protected internal override void MarkSaved() {
                base.MarkSaved();
                Util.MarkSaved(RelationTableFilterColumns);
                Util.MarkSaved(LabelTableFilterColumns);
                Util.MarkSaved(PlaceHolderTableFilterColumns);
                Util.MarkSaved(GridColumns);
            }

            /// <summary>
            /// Short-circuits: a change on the control itself returns true without scanning the
            /// lists. Otherwise one dirty item in any of the four lists is enough.
            /// </summary>
            public override bool CheckDirty() {
                return IsDirty
                    || Util.CheckDirty(RelationTableFilterColumns)
                    || Util.CheckDirty(LabelTableFilterColumns)
                    || Util.CheckDirty(PlaceHolderTableFilterColumns)
                    || Util.CheckDirty(GridColumns);
            }

            /// <summary>
            /// Observers are attached first, then each nested item finishes its own setup, then
            /// MarkSaved runs last. The state reached after loading thus becomes the saved
            /// baseline.
            /// </summary>
            public override void FinishInitialization() {
                this.SubscribeObserver(RelationTableFilterColumns);
                this.SubscribeObserver(LabelTableFilterColumns);
                this.SubscribeObserver(PlaceHolderTableFilterColumns);
                this.SubscribeObserver(GridColumns);
                foreach (var e in RelationTableFilterColumns)
                    e.FinishInitialization();
                foreach (var e in LabelTableFilterColumns)
                    e.FinishInitialization();
                foreach (var e in PlaceHolderTableFilterColumns)
                    e.FinishInitialization();
                foreach (var e in GridColumns)
                    e.FinishInitialization();
                MarkSaved();
            }
            #endregion

            /// <summary>
            /// Whether the content comes from the control's own text (TEXT) or from a table.
            /// </summary>
            public enum RELATION_DATA_TYPE : byte {
                /// <summary>
                /// Used by RelationDataType here and by the label and placeholder data-type fields.
                /// </summary>
                TEXT = 0,
                TABLE = 1,
            }

            /// <summary>
            /// The draw view's kind, written as a byte.
            /// </summary>
            public enum DRAWVIEW_TYPE : byte {
                /// <summary>
                /// Only one member, so jsonEnvFromUniControl always writes type 0 unless the byte
                /// read from XML is something else.
                /// </summary>
                RASTER = 0,
            }

            /// <summary>
            /// Values of ButtonType.
            /// </summary>
            public static class BUTTON_TYPE {
                /// <summary>
                /// Equal to a byte's default, so a new control already has the push type.
                /// </summary>
                public const byte PUSH = 0;
            }

            /// <summary>
            /// One column of a grid, showing one field of the grid's table.
            /// </summary>
            [Serializable]
            public class GridColumn : RollbackableModel {
                /// <summary>
                /// Given a fresh value by the constructor and kept by Clone. UniIdExists searches
                /// it.
                /// </summary>
                private long _ColumnId;
                [XmlAttribute]
                public long ColumnId {
                    get => _ColumnId;
                    set => SetProperty(v => _ColumnId = v, _ColumnId, value);
                }

                /// <summary>
                /// Set to a table field's UniId by SetRelationTable; the row-header index column
                /// leaves it at 0.
                /// </summary>
                private long _FieldId;
                [XmlAttribute]
                public long FieldId {
                    get => _FieldId;
                    set => SetProperty(v => _FieldId = v, _FieldId, value);
                }

                private short _Width;
                [XmlAttribute]
                public short Width {
                    get => _Width;
                    set => SetProperty(v => _Width = v, _Width, value);
                }

                private byte _TextAlign;
                [XmlAttribute]
                public byte TextAlign {
                    get => _TextAlign;
                    set => SetProperty(v => _TextAlign = v, _TextAlign, value);
                }

                private string _FormatText;
                [XmlAttribute]
                public string FormatText {
                    get => _FormatText;
                    set => SetProperty(v => _FormatText = v, _FormatText, value);
                }

                public GridColumn() {
                    ColumnId = Util.GenerateUniId();
                    FormatText = "";
                }

                /// <summary>
                /// A memberwise copy is enough here because the column's own fields are values and
                /// strings. The copy shares the source's Rollbacker until SetupParent runs on it.
                /// </summary>
                public GridColumn Clone() {
                    return (GridColumn)MemberwiseClone();
                }

                /// <summary>
                /// Takes the control's Rollbacker, so the control's own Rollbacker must be set
                /// first, as UniControl.SetupParent does.
                /// </summary>
                internal void SetupParent(UniControl parent) {
                    Rollbacker = parent?.Rollbacker;
                }
            }

            /// <summary>
            /// Plain public fields kept out of XML by XmlIgnore and outside SetProperty. Values put
            /// in them are neither written to the file nor passed to SetProperty.
            /// </summary>
            [XmlIgnore]
            [Obsolete]
            public short Left;
            [XmlIgnore]
            [Obsolete]
            public short Top;
            [XmlIgnore]
            [Obsolete]
            public short Width;
            [XmlIgnore]
            [Obsolete]
            public short Height;
            [XmlIgnore]
            [Obsolete]
            public short BorderLength;
            [XmlIgnore]
            [Obsolete]
            public short RoundRadius;
            [XmlIgnore]
            [Obsolete]
            public short Thickness;
            [XmlIgnore]
            [Obsolete]
            public byte FontIndex;
            [XmlIgnore]
            [Obsolete]
            public byte FontSize;
            [XmlIgnore]
            [Obsolete]
            public byte FontStyle;
            [XmlIgnore]
            [Obsolete]
            public byte Align;
            [XmlIgnore]
            [Obsolete]
            public byte PictAlign;
            [XmlIgnore]
            [Obsolete]
            public byte PictFixedLeft;
            [XmlIgnore]
            [Obsolete]
            public byte PictFixedTop;
            [XmlIgnore]
            [Obsolete]
            public byte PictFixedRight;
            [XmlIgnore]
            [Obsolete]
            public byte PictFixedBottom;
            [XmlIgnore]
            [Obsolete]
            public int CustomForegroundColor;
            [XmlIgnore]
            [Obsolete]
            public int CustomBackgroundColor;
            [XmlIgnore]
            [Obsolete]
            public int CustomBorderColor;
            [XmlIgnore]
            [Obsolete]
            public int OptionColor1;
            [XmlIgnore]
            [Obsolete]
            public int OptionColor2;
            [XmlIgnore]
            [Obsolete]
            public int OptionColor3;
            [XmlIgnore]
            [Obsolete]
            public int OptionColor4;
            [XmlIgnore]
            [Obsolete]
            public int OptionColor5;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorSun;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorMon;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorTue;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorWed;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorThu;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorFri;
            [XmlIgnore]
            [Obsolete]
            public int OptionColorSat;
            [XmlIgnore]
            [Obsolete]
            public int TimeScaleSize;
            [XmlIgnore]
            [Obsolete]
            public bool CalendarPreNextButton;
            [XmlIgnore]
            [Obsolete]
            public bool CalendarSimpleDraw;

            /// <summary>
            /// Backing fields for the control's properties. They hold zero, false or null until the
            /// constructor or XML loading sets the matching property.
            /// </summary>
            private FormInfo _ParentForm;
            private long _UniId;
            private CONTROL_TYPE _ControlType;
            private string _Name;
            private string _ExcelembValue;
            private RELATION_DATA_TYPE _RelationDataType;
            private DRAWVIEW_TYPE _DrawViewType;
            private long _DisplayRelationTableId;
            private long _DisplayRelationFieldId;
            private byte _RelationTableFilterType;
            private string _RelationTableFilter;
            private ObservableCollection<FilterColumn> _RelationTableFilterColumns;
            private string _DisplayRelationText;
            private string _FormatText;
            private long _MethodId;
            private long _LongPressMethodId;
            private long _DownTimingMethodId;
            private long _NextFormId;
            private byte _ButtonType;
            private short _GridRowCount;
            private double _GridRowCountD;
            private ObservableCollection<GridColumn> _GridColumns;
            private byte _GridOption;
            private TEXT_INPUT_TYPE _TextInputType;
            private short _TextMaxLength;
            private MAX_LENGTH_UNIT _TextMaxLengthUnit;
            private bool _TextPassword;
            private bool _TextPopup;
            private bool _UseSystemFontAndroid;
            private bool _UseSystemFontiOS;
            private bool _UseSystemFontWindows;
            private string _TextSuffix;
            private TEXT_SUFFIX_OPTION _TextSuffixOption;
            private long _TextDetectSuffixMethodId;
            private byte _ControlFlag;
            private bool _Ellipsis;
            private bool _Bound;
            private bool _DrawResource;
            private string _LabelText;
            private RELATION_DATA_TYPE _LabelDataType;
            private long _LabelTableId;
            private long _LabelFieldId;
            private byte _LabelTableFilterType;
            private string _LabelTableFilter;
            private ObservableCollection<FilterColumn> _LabelTableFilterColumns;
            private string _PlaceHolderText;
            private RELATION_DATA_TYPE _PlaceHolderDataType;
            private long _PlaceHolderTableId;
            private long _PlaceHolderFieldId;
            private byte _PlaceHolderTableFilterType;
            private string _PlaceHolderTableFilter;
            private ObservableCollection<FilterColumn> _PlaceHolderTableFilterColumns;
            private string _RadioGroupName;
            private string _CheckTrueValue;
            private string _CheckFalseValue;
            private byte _SliderType;
            private long _SliderMin;
            private long _SliderMax;
            private long _SliderQuantity;
            private long _SliderInitial;
            private string _ComboRelationText;
            private bool _IsComboRelationTable;
            private long _ComboRelationTableId;
            private long _ComboRelationKeyId;
            private long _ComboRelationValueId;
            private short _ComboRowCount;
            private bool _ComboTopBlankLine;
            private long _CalendarRelationFromFieldId;
            private long _CalendarRelationToFieldId;
            private long _CalendarRelationTextFieldId;
            private long _CalendarRelationCellColorFieldId;
            private long _CalendarRelationCellFontColorFieldId;
            private long _CalendarRelationAllDayTaskFieldId;
            private long _CalendarRelationIconFieldId;
            private long _CalendarRelationCellIconFieldId;
            private long _CalendarRelationGroupIDFieldId;
            private string _CalendarHeaderFormat;
            private string _CalendarDayOfWeekDisplay;
            private byte _CalendarDayOfWeekNumber;
            private string _CalendarGroupListText;
            private double _CalendarCoreStartTime;
            private double _CalendarCoreEndTime;
            private double _CalendarTimePosition;
            private long _CalendarRelationColorTableId;
            private long _CalendarRelationConditionFromFieldId;
            private long _CalendarRelationConditionToFieldId;
            private long _CalendarRelationConditionsFieldId;
            private long _CalendarRelationConditionColorFieldId;
            private long _CalendarRelationConditionCharacterFieldId;
            private long _CalendarRelationConditionContentFieldId;
            private long _CalendarRelationConditionContentFontColorFieldId;
            private long _CalendarOnDrawMethodId;
            private byte _CalendarFillCurrentDate;
            private byte _CalendarReserveColumnNumber;
            private long _CalendarRelationHeaderFieldId;
            private short _CalendarReserveHeaderHeight;
            private long _CalendarReserveHeaderWordingTableId;
            private long _CalendarReserveHeaderWordingFieldId;
            private long _SubFormHeaderId;
            private long _SubFormFooterId;
            private bool _SubFormListMode;
            private double _SubFormMinScale;
            private double _SubFormMaxScale;
            private int _SubFormSwipeSensitivity;
            private bool _WebViewZoom;
            private bool _WebViewLinkExternalBrowser;
            private string _DrawViewBackImage;
            private string _DrawViewMarker;
            private string _DrawViewPalette;
            private string _DrawViewPenSize;
            private bool _DrawViewShort;
            private bool _DrawViewHide;
            private bool _DrawViewFinger;
            private bool _DrawViewPen;
            private bool _DrawViewGrab;
            private bool _DrawViewZoom;
            private bool _DrawViewTrash;
            private string _DrawViewJsonEnv;
            private long _SwipeDownMethodId;
            private long _SwipeUpMethodId;
        }
    }
}
