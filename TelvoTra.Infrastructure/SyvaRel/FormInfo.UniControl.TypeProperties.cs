/*
 * Holds the type-specific settings of a form control as XML-attributed properties, grouped by
 * control kind: label, placeholder, radio button, checkbox, slider, combo box, calendar, subform,
 * web view and drawing view. Scalar settings are written through SetProperty with a lambda that
 * assigns the backing field. References to tables, forms and methods are persisted only as long
 * ids. XmlIgnore companion properties resolve each id through ParentForm and its ParentProject
 * when read, and store the target's UniId when set, so they return null until both parents are
 * attached. IsChecked maps a boolean onto DisplayRelationText using the two checkbox strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        public partial class UniControl : RollbackableModel
        {
            #region コントロールの共通項目
            /// <summary>
            /// XmlSerializer writes this bool as a "true" or "false" attribute on the control
            /// element and reads it back through the setter. Like most setters in this class, it
            /// hands SetProperty an assignment lambda, the current value, the new value, a true
            /// flag and the property name. The field is written only by that lambda, so any
            /// behaviour SetProperty adds to a write applies here as well.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public bool DrawResource
            {
                get { return _DrawResource; }
                set { SetProperty(val => _DrawResource = val, _DrawResource, value, true, nameof(DrawResource)); }
            }
            #endregion

            #region ラベル情報
            /// <summary>
            /// The label settings consist of the text, its data type, a source table id and field
            /// id, a filter type and filter string, and a list of filter columns. The placeholder
            /// group below repeats this shape with its own fields.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string LabelText
            {
                get { return _LabelText; }
                set { SetProperty(val => _LabelText = val, _LabelText, value, true, nameof(LabelText)); }
            }

            /// <summary>
            /// An enum stored with XmlAttribute is written by XmlSerializer as the enum member's
            /// name rather than its number, so renaming a member of RELATION_DATA_TYPE changes how
            /// existing files load.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public RELATION_DATA_TYPE LabelDataType
            {
                get { return _LabelDataType; }
                set { SetProperty(val => _LabelDataType = val, _LabelDataType, value, true, nameof(LabelDataType)); }
            }

            /// <summary>
            /// This id is the only persisted form of the label table. The LabelTable setter writes
            /// 0 here when it is given null.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long LabelTableId
            {
                get { return _LabelTableId; }
                set { SetProperty(val => _LabelTableId = val, _LabelTableId, value, true, nameof(LabelTableId)); }
            }

            /// <summary>
            /// Not serialized. Its value is rebuilt from LabelTableId on every read, so it never
            /// holds a stale object reference after the id changes or a file is reloaded.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public TableInfo LabelTable
            {
                // Each step of the chain is null-conditional, so a control with no ParentForm, a
                // form with no ParentProject, or a lookup that yields null all produce null
                // instead of throwing. For example, with ParentProject attached and LabelTableId
                // 42, the project's table with that id is looked up and its Value returned.
                get { return ParentForm?.ParentProject?.GetTable(LabelTableId)?.Value ?? null; }
                // Setting a TableInfo with UniId 42 stores 42 in LabelTableId through that
                // property's setter. Setting null stores 0L.
                set { LabelTableId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// The field id is stored separately from LabelTableId. Assigning a different
            /// LabelTable changes only the table id and leaves this value as it was, so callers
            /// that switch tables must update the field id themselves.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long LabelFieldId
            {
                get { return _LabelFieldId; }
                set { SetProperty(val => _LabelFieldId = val, _LabelFieldId, value, true, nameof(LabelFieldId)); }
            }

            /// <summary>
            /// A raw byte saved as a numeric attribute. Its values are interpreted by the code that
            /// reads it and are not checked here.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public byte LabelTableFilterType
            {
                get { return _LabelTableFilterType; }
                set { SetProperty(val => _LabelTableFilterType = val, _LabelTableFilterType, value, true, nameof(LabelTableFilterType)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public string LabelTableFilter
            {
                get { return _LabelTableFilter; }
                set { SetProperty(val => _LabelTableFilter = val, _LabelTableFilter, value, true, nameof(LabelTableFilter)); }
            }

            /// <summary>
            /// XmlElement on a collection makes XmlSerializer write each FilterColumn as a repeated
            /// LabelTableFilterColumn element directly inside the control element, with no wrapping
            /// list element. On load, those elements are added to the collection.
            /// </summary>
            [System.Xml.Serialization.XmlElement("LabelTableFilterColumn")]
            public ObservableCollection<FilterColumn> LabelTableFilterColumns
            {
                get { return _LabelTableFilterColumns; }
                // This setter uses the by-ref SetProperty overload with no flag or name argument,
                // unlike the scalar setters. It runs only when the whole collection is replaced.
                // Adding or removing items goes through ObservableCollection's own
                // CollectionChanged instead.
                set { SetProperty(ref _LabelTableFilterColumns, value); }
            }
            #endregion

            #region プレースホルダ情報
            /// <summary>
            /// The placeholder settings mirror the label settings field for field, with the same
            /// id, lookup and serialization rules.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string PlaceHolderText
            {
                get { return _PlaceHolderText; }
                set { SetProperty(val => _PlaceHolderText = val, _PlaceHolderText, value, true, nameof(PlaceHolderText)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public RELATION_DATA_TYPE PlaceHolderDataType
            {
                get { return _PlaceHolderDataType; }
                set { SetProperty(val => _PlaceHolderDataType = val, _PlaceHolderDataType, value, true, nameof(PlaceHolderDataType)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long PlaceHolderTableId
            {
                get { return _PlaceHolderTableId; }
                set { SetProperty(val => _PlaceHolderTableId = val, _PlaceHolderTableId, value, true, nameof(PlaceHolderTableId)); }
            }

            /// <summary>
            /// Resolved from PlaceHolderTableId on each read. It returns null when the control is
            /// not yet attached to a form and project.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public TableInfo PlaceHolderTable
            {
                // The lookup runs against the same project table list used by LabelTable, so both
                // can refer to the same table by id.
                get { return ParentForm?.ParentProject?.GetTable(PlaceHolderTableId)?.Value ?? null; }
                // A null assignment clears the reference by storing 0L in PlaceHolderTableId.
                set { PlaceHolderTableId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// Stored independently of PlaceHolderTableId. Replacing the table does not reset this
            /// id.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long PlaceHolderFieldId
            {
                get { return _PlaceHolderFieldId; }
                set { SetProperty(val => _PlaceHolderFieldId = val, _PlaceHolderFieldId, value, true, nameof(PlaceHolderFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public byte PlaceHolderTableFilterType
            {
                get { return _PlaceHolderTableFilterType; }
                set { SetProperty(val => _PlaceHolderTableFilterType = val, _PlaceHolderTableFilterType, value, true, nameof(PlaceHolderTableFilterType)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public string PlaceHolderTableFilter
            {
                get { return _PlaceHolderTableFilter; }
                set { SetProperty(val => _PlaceHolderTableFilter = val, _PlaceHolderTableFilter, value, true, nameof(PlaceHolderTableFilter)); }
            }

            /// <summary>
            /// Serialized as repeated PlaceHolderTableFilterColumn elements, kept separate from the
            /// label's filter columns by element name.
            /// </summary>
            [System.Xml.Serialization.XmlElement("PlaceHolderTableFilterColumn")]
            public ObservableCollection<FilterColumn> PlaceHolderTableFilterColumns
            {
                get { return _PlaceHolderTableFilterColumns; }
                // Only replacing the whole collection passes through here. Changes to its items do
                // not.
                set { SetProperty(ref _PlaceHolderTableFilterColumns, value); }
            }
            #endregion

            #region ラジオボタン情報
            /// <summary>
            /// The group name is stored exactly as given. Empty or null is not rejected.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string RadioGroupName
            {
                get { return _RadioGroupName; }
                set { SetProperty(val => _RadioGroupName = val, _RadioGroupName, value, true, nameof(RadioGroupName)); }
            }
            #endregion

            #region チェックボックス情報
            /// <summary>
            /// The string that DisplayRelationText must equal for IsChecked to read true.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string CheckTrueValue
            {
                get { return _CheckTrueValue; }
                // The assignment lambda also raises a change for IsChecked, because IsChecked is
                // computed from this string and has no field of its own to signal a change.
                // Without this, a bound view would keep showing the old checked state after the
                // true-value text changes.
                set { SetProperty(val => { _CheckTrueValue = val; RaisePropertyChanged(nameof(IsChecked)); }, _CheckTrueValue, value, true, nameof(CheckTrueValue)); }
            }

            /// <summary>
            /// The string that IsChecked = false writes into DisplayRelationText. The IsChecked
            /// getter does not compare against it.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string CheckFalseValue
            {
                get { return _CheckFalseValue; }
                // Raises IsChecked along with the write, in the same way as CheckTrueValue, so
                // bindings re-read the checkbox state.
                set { SetProperty(val => { _CheckFalseValue = val; RaisePropertyChanged(nameof(IsChecked)); }, _CheckFalseValue, value, true, nameof(CheckFalseValue)); }
            }

            /// <summary>
            /// Not serialized. The checked state exists only as DisplayRelationText compared with
            /// the two configured strings.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public bool? IsChecked
            {
                // Even though the type is bool?, the getter only returns true or false. With
                // CheckTrueValue "Y" and CheckFalseValue "N", the text "Y" gives true, while both
                // "N" and an empty or unrelated text give false.
                get { return DisplayRelationText == CheckTrueValue; }
                // True writes CheckTrueValue and false writes CheckFalseValue. Null matches
                // neither branch and leaves DisplayRelationText unchanged. So reading false, then
                // setting false, can change the text from an unrelated value to CheckFalseValue.
                set { if (value == true) DisplayRelationText = CheckTrueValue; else if (value == false) DisplayRelationText = CheckFalseValue; }
            }
            #endregion

            #region スライダー情報
            /// <summary>
            /// The slider type is a raw byte attribute. Its meaning is decided by whatever reads
            /// it.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public byte SliderType
            {
                get { return _SliderType; }
                set { SetProperty(val => _SliderType = val, _SliderType, value, true, nameof(SliderType)); }
            }

            /// <summary>
            /// Minimum, maximum, quantity and initial value are each stored unchanged. Unlike
            /// CalendarReserveHeaderHeight, no setter here clamps or orders them against each
            /// other, so any relation between them must be kept by the code that sets them.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long SliderMin
            {
                get { return _SliderMin; }
                set { SetProperty(val => _SliderMin = val, _SliderMin, value, true, nameof(SliderMin)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long SliderMax
            {
                get { return _SliderMax; }
                set { SetProperty(val => _SliderMax = val, _SliderMax, value, true, nameof(SliderMax)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long SliderQuantity
            {
                get { return _SliderQuantity; }
                set { SetProperty(val => _SliderQuantity = val, _SliderQuantity, value, true, nameof(SliderQuantity)); }
            }

            /// <summary>
            /// The initial value is not checked against SliderMin or SliderMax in this setter.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long SliderInitial
            {
                get { return _SliderInitial; }
                set { SetProperty(val => _SliderInitial = val, _SliderInitial, value, true, nameof(SliderInitial)); }
            }
            #endregion

            #region コンボボックス情報
            /// <summary>
            /// The combo box can hold a text setting alongside a related table with key and value
            /// field ids. IsComboRelationTable is a separate flag and does not clear either setting
            /// when it changes.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string ComboRelationText
            {
                get { return _ComboRelationText; }
                set { SetProperty(val => _ComboRelationText = val, _ComboRelationText, value, true, nameof(ComboRelationText)); }
            }

            /// <summary>
            /// Stored as given. Flipping this flag has no effect on ComboRelationText or the table
            /// and field ids.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public bool IsComboRelationTable
            {
                get { return _IsComboRelationTable; }
                set { SetProperty(val => _IsComboRelationTable = val, _IsComboRelationTable, value, true, nameof(IsComboRelationTable)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long ComboRelationTableId
            {
                get { return _ComboRelationTableId; }
                set { SetProperty(val => _ComboRelationTableId = val, _ComboRelationTableId, value, true, nameof(ComboRelationTableId)); }
            }

            /// <summary>
            /// Resolved from ComboRelationTableId through the parent project each time it is read.
            /// It returns null while ParentForm or ParentProject is unset.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public TableInfo ComboRelationTable
            {
                get { return ParentForm?.ParentProject?.GetTable(ComboRelationTableId)?.Value ?? null; }
                // Null stores 0L. Any other table stores its UniId.
                set { ComboRelationTableId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// The key and value field ids are plain persisted ids with no lookup in this class,
            /// and they are not reset when ComboRelationTable changes.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long ComboRelationKeyId
            {
                get { return _ComboRelationKeyId; }
                set { SetProperty(val => _ComboRelationKeyId = val, _ComboRelationKeyId, value, true, nameof(ComboRelationKeyId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long ComboRelationValueId
            {
                get { return _ComboRelationValueId; }
                set { SetProperty(val => _ComboRelationValueId = val, _ComboRelationValueId, value, true, nameof(ComboRelationValueId)); }
            }

            /// <summary>
            /// A short attribute, stored without clamping. Its limits are those of short, from
            /// -32768 to 32767.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public short ComboRowCount
            {
                get { return _ComboRowCount; }
                set { SetProperty(val => _ComboRowCount = val, _ComboRowCount, value, true, nameof(ComboRowCount)); }
            }

            /// <summary>
            /// Saved as a "true" or "false" attribute like the other bool settings.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public bool ComboTopBlankLine
            {
                get { return _ComboTopBlankLine; }
                set { SetProperty(val => _ComboTopBlankLine = val, _ComboTopBlankLine, value, true, nameof(ComboTopBlankLine)); }
            }
            #endregion

            #region カレンダー情報
            /// <summary>
            /// The calendar settings are mostly field ids, each stored as an independent long
            /// attribute. Unset ids keep the long default of 0 unless set elsewhere. None of them
            /// is resolved or checked in this class.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationFromFieldId
            {
                get { return _CalendarRelationFromFieldId; }
                set { SetProperty(val => _CalendarRelationFromFieldId = val, _CalendarRelationFromFieldId, value, true, nameof(CalendarRelationFromFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationToFieldId
            {
                get { return _CalendarRelationToFieldId; }
                set { SetProperty(val => _CalendarRelationToFieldId = val, _CalendarRelationToFieldId, value, true, nameof(CalendarRelationToFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationTextFieldId
            {
                get { return _CalendarRelationTextFieldId; }
                set { SetProperty(val => _CalendarRelationTextFieldId = val, _CalendarRelationTextFieldId, value, true, nameof(CalendarRelationTextFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationCellColorFieldId
            {
                get { return _CalendarRelationCellColorFieldId; }
                set { SetProperty(val => _CalendarRelationCellColorFieldId = val, _CalendarRelationCellColorFieldId, value, true, nameof(CalendarRelationCellColorFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationCellFontColorFieldId
            {
                get { return _CalendarRelationCellFontColorFieldId; }
                set { SetProperty(val => _CalendarRelationCellFontColorFieldId = val, _CalendarRelationCellFontColorFieldId, value, true, nameof(CalendarRelationCellFontColorFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationAllDayTaskFieldId
            {
                get { return _CalendarRelationAllDayTaskFieldId; }
                set { SetProperty(val => _CalendarRelationAllDayTaskFieldId = val, _CalendarRelationAllDayTaskFieldId, value, true, nameof(CalendarRelationAllDayTaskFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationIconFieldId
            {
                get { return _CalendarRelationIconFieldId; }
                set { SetProperty(val => _CalendarRelationIconFieldId = val, _CalendarRelationIconFieldId, value, true, nameof(CalendarRelationIconFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationCellIconFieldId
            {
                get { return _CalendarRelationCellIconFieldId; }
                set { SetProperty(val => _CalendarRelationCellIconFieldId = val, _CalendarRelationCellIconFieldId, value, true, nameof(CalendarRelationCellIconFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationGroupIDFieldId
            {
                get { return _CalendarRelationGroupIDFieldId; }
                set { SetProperty(val => _CalendarRelationGroupIDFieldId = val, _CalendarRelationGroupIDFieldId, value, true, nameof(CalendarRelationGroupIDFieldId)); }
            }

            /// <summary>
            /// The header format and the day-of-week display are stored as given. They are not
            /// parsed or validated here.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string CalendarHeaderFormat
            {
                get { return _CalendarHeaderFormat; }
                set { SetProperty(val => _CalendarHeaderFormat = val, _CalendarHeaderFormat, value, true, nameof(CalendarHeaderFormat)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public string CalendarDayOfWeekDisplay
            {
                get { return _CalendarDayOfWeekDisplay; }
                set { SetProperty(val => _CalendarDayOfWeekDisplay = val, _CalendarDayOfWeekDisplay, value, true, nameof(CalendarDayOfWeekDisplay)); }
            }

            /// <summary>
            /// A raw byte stored unchanged. Its valid range is not enforced here.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public byte CalendarDayOfWeekNumber
            {
                get { return _CalendarDayOfWeekNumber; }
                set { SetProperty(val => _CalendarDayOfWeekNumber = val, _CalendarDayOfWeekNumber, value, true, nameof(CalendarDayOfWeekNumber)); }
            }

            /// <summary>
            /// Stored as a single string attribute. Any structure inside it is not parsed here.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string CalendarGroupListText
            {
                get { return _CalendarGroupListText; }
                set { SetProperty(val => _CalendarGroupListText = val, _CalendarGroupListText, value, true, nameof(CalendarGroupListText)); }
            }

            /// <summary>
            /// The core start and end times are doubles stored as given. Nothing here checks that
            /// the start is less than the end.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public double CalendarCoreStartTime
            {
                get { return _CalendarCoreStartTime; }
                set { SetProperty(val => _CalendarCoreStartTime = val, _CalendarCoreStartTime, value, true, nameof(CalendarCoreStartTime)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public double CalendarCoreEndTime
            {
                get { return _CalendarCoreEndTime; }
                set { SetProperty(val => _CalendarCoreEndTime = val, _CalendarCoreEndTime, value, true, nameof(CalendarCoreEndTime)); }
            }

            /// <summary>
            /// A double stored unchanged. XmlSerializer writes doubles in invariant culture format,
            /// so saved files do not depend on the machine's locale.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public double CalendarTimePosition
            {
                get { return _CalendarTimePosition; }
                set { SetProperty(val => _CalendarTimePosition = val, _CalendarTimePosition, value, true, nameof(CalendarTimePosition)); }
            }

            /// <summary>
            /// The persisted id of the color table. CalendarRelationColorTable resolves it on
            /// demand.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationColorTableId
            {
                get { return _CalendarRelationColorTableId; }
                set { SetProperty(val => _CalendarRelationColorTableId = val, _CalendarRelationColorTableId, value, true, nameof(CalendarRelationColorTableId)); }
            }

            /// <summary>
            /// Not serialized. It is rebuilt from CalendarRelationColorTableId through ParentForm
            /// and ParentProject.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public TableInfo CalendarRelationColorTable
            {
                // Returns null if either parent link is missing or the project lookup yields null.
                get { return ParentForm?.ParentProject?.GetTable(CalendarRelationColorTableId)?.Value ?? null; }
                set { CalendarRelationColorTableId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// The condition field ids are stored independently of CalendarRelationColorTableId and
            /// keep their values when that table changes.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionFromFieldId
            {
                get { return _CalendarRelationConditionFromFieldId; }
                set { SetProperty(val => _CalendarRelationConditionFromFieldId = val, _CalendarRelationConditionFromFieldId, value, true, nameof(CalendarRelationConditionFromFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionToFieldId
            {
                get { return _CalendarRelationConditionToFieldId; }
                set { SetProperty(val => _CalendarRelationConditionToFieldId = val, _CalendarRelationConditionToFieldId, value, true, nameof(CalendarRelationConditionToFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionsFieldId
            {
                get { return _CalendarRelationConditionsFieldId; }
                set { SetProperty(val => _CalendarRelationConditionsFieldId = val, _CalendarRelationConditionsFieldId, value, true, nameof(CalendarRelationConditionsFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionColorFieldId
            {
                get { return _CalendarRelationConditionColorFieldId; }
                set { SetProperty(val => _CalendarRelationConditionColorFieldId = val, _CalendarRelationConditionColorFieldId, value, true, nameof(CalendarRelationConditionColorFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionCharacterFieldId
            {
                get { return _CalendarRelationConditionCharacterFieldId; }
                set { SetProperty(val => _CalendarRelationConditionCharacterFieldId = val, _CalendarRelationConditionCharacterFieldId, value, true, nameof(CalendarRelationConditionCharacterFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionContentFieldId
            {
                get { return _CalendarRelationConditionContentFieldId; }
                set { SetProperty(val => _CalendarRelationConditionContentFieldId = val, _CalendarRelationConditionContentFieldId, value, true, nameof(CalendarRelationConditionContentFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationConditionContentFontColorFieldId
            {
                get { return _CalendarRelationConditionContentFontColorFieldId; }
                set { SetProperty(val => _CalendarRelationConditionContentFontColorFieldId = val, _CalendarRelationConditionContentFontColorFieldId, value, true, nameof(CalendarRelationConditionContentFontColorFieldId)); }
            }

            /// <summary>
            /// The persisted id of the draw method. It is resolved by CalendarOnDrawMethod rather
            /// than kept as an object.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarOnDrawMethodId
            {
                get { return _CalendarOnDrawMethodId; }
                set { SetProperty(val => _CalendarOnDrawMethodId = val, _CalendarOnDrawMethodId, value, true, nameof(CalendarOnDrawMethodId)); }
            }

            /// <summary>
            /// This MethodInfo has a UniId and comes from the project's GetMethod, so it is the
            /// project's own type rather than the reflection type.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public MethodInfo CalendarOnDrawMethod
            {
                // Looked up by id on each read. It returns null when there is no parent form,
                // project or matching entry.
                get { return ParentForm?.ParentProject?.GetMethod(CalendarOnDrawMethodId)?.Value ?? null; }
                // Storing the method's UniId, or 0L for null, is the only way the reference
                // survives serialization.
                set { CalendarOnDrawMethodId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// Both calendar byte settings are stored without range checks.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public byte CalendarFillCurrentDate
            {
                get { return _CalendarFillCurrentDate; }
                set { SetProperty(val => _CalendarFillCurrentDate = val, _CalendarFillCurrentDate, value, true, nameof(CalendarFillCurrentDate)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public byte CalendarReserveColumnNumber
            {
                get { return _CalendarReserveColumnNumber; }
                set { SetProperty(val => _CalendarReserveColumnNumber = val, _CalendarReserveColumnNumber, value, true, nameof(CalendarReserveColumnNumber)); }
            }

            /// <summary>
            /// A plain field id with no lookup in this class.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarRelationHeaderFieldId
            {
                get { return _CalendarRelationHeaderFieldId; }
                set { SetProperty(val => _CalendarRelationHeaderFieldId = val, _CalendarRelationHeaderFieldId, value, true, nameof(CalendarRelationHeaderFieldId)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public short CalendarReserveHeaderHeight
            {
                // The stored value is clamped only on assignment. A field whose initial value is
                // never assigned through this setter keeps that value. The (short) casts keep both
                // Math calls on their short overloads, so the clamped result stays a short that
                // matches the field.
                get { return _CalendarReserveHeaderHeight; }
                // This setter clamps the value to the range 1 to 9999, so 0 or a
                // negative number becomes 1 and 12000 becomes 9999. XmlSerializer also sets
                // attributes through this setter, so values loaded from a file are clamped in the
                // same way.
                set { SetProperty(val => _CalendarReserveHeaderHeight = val, _CalendarReserveHeaderHeight, Math.Min(Math.Max(value, (short)1), (short)9999), true, nameof(CalendarReserveHeaderHeight)); }
            }

            /// <summary>
            /// The persisted id behind CalendarReserveHeaderWordingTable.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarReserveHeaderWordingTableId
            {
                get { return _CalendarReserveHeaderWordingTableId; }
                set { SetProperty(val => _CalendarReserveHeaderWordingTableId = val, _CalendarReserveHeaderWordingTableId, value, true, nameof(CalendarReserveHeaderWordingTableId)); }
            }

            /// <summary>
            /// Not serialized. It resolves CalendarReserveHeaderWordingTableId through the parent
            /// project and returns null while the control is detached.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public TableInfo CalendarReserveHeaderWordingTable
            {
                get { return ParentForm?.ParentProject?.GetTable(CalendarReserveHeaderWordingTableId)?.Value ?? null; }
                // A null assignment clears the id to 0L.
                set { CalendarReserveHeaderWordingTableId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// Kept separate from the wording table id. Changing the table leaves this field id
            /// untouched.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long CalendarReserveHeaderWordingFieldId
            {
                get { return _CalendarReserveHeaderWordingFieldId; }
                set { SetProperty(val => _CalendarReserveHeaderWordingFieldId = val, _CalendarReserveHeaderWordingFieldId, value, true, nameof(CalendarReserveHeaderWordingFieldId)); }
            }
            #endregion

            #region サブフォーム情報
            /// <summary>
            /// The subform header and footer are other forms of the same project, each referenced
            /// only by its long id.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public long SubFormHeaderId
            {
                get { return _SubFormHeaderId; }
                set { SetProperty(val => _SubFormHeaderId = val, _SubFormHeaderId, value, true, nameof(SubFormHeaderId)); }
            }

            /// <summary>
            /// Not serialized. GetForm resolves SubFormHeaderId on every read, so removing or
            /// replacing the referenced form is reflected without updating this control.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public FormInfo SubFormHeader
            {
                get { return ParentForm?.ParentProject?.GetForm(SubFormHeaderId)?.Value ?? null; }
                // Stores the form's UniId, or 0L when given null.
                set { SubFormHeaderId = value?.UniId ?? 0L; }
            }

            [System.Xml.Serialization.XmlAttribute]
            public long SubFormFooterId
            {
                get { return _SubFormFooterId; }
                set { SetProperty(val => _SubFormFooterId = val, _SubFormFooterId, value, true, nameof(SubFormFooterId)); }
            }

            /// <summary>
            /// Resolved through GetForm in the same way as SubFormHeader. It yields null while
            /// ParentForm or ParentProject is unset.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public FormInfo SubFormFooter
            {
                get { return ParentForm?.ParentProject?.GetForm(SubFormFooterId)?.Value ?? null; }
                set { SubFormFooterId = value?.UniId ?? 0L; }
            }

            /// <summary>
            /// Saved as a "true" or "false" attribute.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public bool SubFormListMode
            {
                get { return _SubFormListMode; }
                set { SetProperty(val => _SubFormListMode = val, _SubFormListMode, value, true, nameof(SubFormListMode)); }
            }

            /// <summary>
            /// The minimum and maximum scales are doubles stored unchanged. Nothing here enforces
            /// that the minimum is no greater than the maximum.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public double SubFormMinScale
            {
                get { return _SubFormMinScale; }
                set { SetProperty(val => _SubFormMinScale = val, _SubFormMinScale, value, true, nameof(SubFormMinScale)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public double SubFormMaxScale
            {
                get { return _SubFormMaxScale; }
                set { SetProperty(val => _SubFormMaxScale = val, _SubFormMaxScale, value, true, nameof(SubFormMaxScale)); }
            }

            /// <summary>
            /// An int stored as given, with no range check.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public int SubFormSwipeSensitivity
            {
                get { return _SubFormSwipeSensitivity; }
                set { SetProperty(val => _SubFormSwipeSensitivity = val, _SubFormSwipeSensitivity, value, true, nameof(SubFormSwipeSensitivity)); }
            }
            #endregion

            #region WebView情報
            /// <summary>
            /// The web view settings are two independent bool attributes.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public bool WebViewZoom
            {
                get { return _WebViewZoom; }
                set { SetProperty(val => _WebViewZoom = val, _WebViewZoom, value, true, nameof(WebViewZoom)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public bool WebViewLinkExternalBrowser
            {
                get { return _WebViewLinkExternalBrowser; }
                set { SetProperty(val => _WebViewLinkExternalBrowser = val, _WebViewLinkExternalBrowser, value, true, nameof(WebViewLinkExternalBrowser)); }
            }
            #endregion

            #region 図形描画情報
            /// <summary>
            /// The drawing view settings are three strings stored verbatim. Their contents are
            /// interpreted by the code that renders the view, not here.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string DrawViewBackImage
            {
                get { return _DrawViewBackImage; }
                set { SetProperty(val => _DrawViewBackImage = val, _DrawViewBackImage, value, true, nameof(DrawViewBackImage)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public string DrawViewMarker
            {
                get { return _DrawViewMarker; }
                set { SetProperty(val => _DrawViewMarker = val, _DrawViewMarker, value, true, nameof(DrawViewMarker)); }
            }

            [System.Xml.Serialization.XmlAttribute]
            public string DrawViewPalette
            {
                get { return _DrawViewPalette; }
                set { SetProperty(val => _DrawViewPalette = val, _DrawViewPalette, value, true, nameof(DrawViewPalette)); }
            }
            #endregion
        }
    }
}
