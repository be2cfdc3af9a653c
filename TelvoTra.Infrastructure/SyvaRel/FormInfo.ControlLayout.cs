using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        /// <summary>
        /// One control's place and look in one form layout. A control has one of these in every
        /// FormLayout of its form, linked to it by ModelId.
        /// </summary>
        [XmlRoot("ControlLayout")]
        public class ControlLayout : RollbackableModel
        {
            /// <summary>
            /// Bit values as the engine reads a text or picture alignment byte: the low nibble is
            /// horizontal, the high nibble vertical.
            /// </summary>
            public enum HorizontalAlignment : byte
            {
                /// <summary>
                /// Each value is one bit so it can be OR-ed with a VerticalAlignment into one byte.
                /// Example: Left | Middle is 0x21.
                /// </summary>
                Left = 0x01,
                Center = 0x02,
                Right = 0x04,
            }

            public enum VerticalAlignment : byte
            {
                /// <summary>
                /// High nibble only, so these bits never overlap the horizontal ones.
                /// </summary>
                Top = 0x10,
                Middle = 0x20,
                Bottom = 0x40,
            }

            #region 親と識別
            private FormLayout _ParentLayout;
            [XmlIgnore]
            public FormLayout ParentLayout
            {
                get => _ParentLayout;
                // ParentLayout is not stored in XML. SetupParent sets it again after loading, and
                // BinarySerialize needs it.
                set => SetProperty(v => _ParentLayout = v, _ParentLayout, value);
            }

            private long _LayoutId;
            [XmlAttribute]
            public long LayoutId
            {
                get => _LayoutId;
                // The constructor gives each new layout a fresh id. When loading XML, the saved
                // attribute then overwrites it.
                set => SetProperty(v => _LayoutId = v, _LayoutId, value);
            }

            /// <summary>
            /// The UniId of the control this layout places.
            /// </summary>
            private long _ModelId;
            /// <summary>
            /// BinarySerialize writes this id and also uses it to look up the control's type in the
            /// parent form.
            /// </summary>
            [XmlAttribute]
            public long ModelId
            {
                get => _ModelId;
                set => SetProperty(v => _ModelId = v, _ModelId, value);
            }

            /// <summary>
            /// Layouts with the same non-zero GroupId are selected and moved together; 0 is no group.
            /// </summary>
            private long _GroupId;
            [XmlAttribute]
            public long GroupId
            {
                get => _GroupId;
                set => SetProperty(v => _GroupId = v, _GroupId, value);
            }
            #endregion

            #region 位置とサイズ
            private double _Left;
            [XmlAttribute]
            public double Left
            {
                get => _Left;
                set => SetProperty(v => _Left = v, _Left, value);
            }

            private double _Top;
            [XmlAttribute]
            public double Top
            {
                get => _Top;
                set => SetProperty(v => _Top = v, _Top, value);
            }

            private double _Width;
            [XmlAttribute]
            public double Width
            {
                get => _Width;
                set => SetProperty(v => _Width = v, _Width, value);
            }

            private double _Height;
            [XmlAttribute]
            public double Height
            {
                get => _Height;
                set => SetProperty(v => _Height = v, _Height, value);
            }

            /// <summary>
            /// Rotation in degrees about the centre of the rectangle.
            /// </summary>
            private double _Angle;
            /// <summary>
            /// An Angle of exactly 0 makes BoundingBox and IsInsideControl skip the rotation math.
            /// </summary>
            [XmlAttribute]
            public double Angle
            {
                get => _Angle;
                set => SetProperty(v => _Angle = v, _Angle, value);
            }

            /// <summary>
            /// Built from the four fields on every read, so it always matches them. It raises no
            /// change notice of its own.
            /// </summary>
            [XmlIgnore]
            public Rect Rectangle => new Rect(Left, Top, Width, Height);

            /// <summary>
            /// The padding values are shorts, written as 2-byte properties, so they range from
            /// -32768 to 32767.
            /// </summary>
            private short _PaddingLeft;
            [XmlAttribute]
            public short PaddingLeft
            {
                get => _PaddingLeft;
                set => SetProperty(v => _PaddingLeft = v, _PaddingLeft, value);
            }

            private short _PaddingTop;
            [XmlAttribute]
            public short PaddingTop
            {
                get => _PaddingTop;
                set => SetProperty(v => _PaddingTop = v, _PaddingTop, value);
            }

            private short _PaddingRight;
            [XmlAttribute]
            public short PaddingRight
            {
                get => _PaddingRight;
                set => SetProperty(v => _PaddingRight = v, _PaddingRight, value);
            }

            private short _PaddingBottom;
            [XmlAttribute]
            public short PaddingBottom
            {
                get => _PaddingBottom;
                set => SetProperty(v => _PaddingBottom = v, _PaddingBottom, value);
            }
            #endregion

            #region 枠線
            /// <summary>
            /// Written under CONTROL_LAYOUT_BORDER_WIDTH. The property name and the jid name
            /// differ.
            /// </summary>
            private short _BorderLength;
            [XmlAttribute]
            public short BorderLength
            {
                get => _BorderLength;
                set => SetProperty(v => _BorderLength = v, _BorderLength, value);
            }

            private short _RoundRadius;
            [XmlAttribute]
            public short RoundRadius
            {
                get => _RoundRadius;
                set => SetProperty(v => _RoundRadius = v, _RoundRadius, value);
            }

            private short _Thickness;
            [XmlAttribute]
            public short Thickness
            {
                get => _Thickness;
                set => SetProperty(v => _Thickness = v, _Thickness, value);
            }
            #endregion

            #region 文字
            /// <summary>
            /// A single byte in the file, so there are at most 256 font indices.
            /// </summary>
            private byte _FontIndex;
            [XmlAttribute]
            public byte FontIndex
            {
                get => _FontIndex;
                set => SetProperty(v => _FontIndex = v, _FontIndex, value);
            }

            private short _FontSize;
            [XmlAttribute]
            public short FontSize
            {
                get => _FontSize;
                set => SetProperty(v => _FontSize = v, _FontSize, value);
            }

            /// <summary>
            /// Bits as the engine reads them: 0x01 bold, 0x08 shadow.
            /// </summary>
            private byte _FontStyle;
            [XmlAttribute]
            public byte FontStyle
            {
                get => _FontStyle;
                // FontStyleBold and FontStyleShadow have no fields of their own, so their change
                // notices are raised here when the byte is stored.
                set => SetProperty(v => { _FontStyle = v; RaisePropertyChanged(nameof(FontStyleBold)); RaisePropertyChanged(nameof(FontStyleShadow)); }, _FontStyle, value);
            }

            [XmlIgnore]
            public bool FontStyleBold
            {
                get => (FontStyle & 0x01) != 0;
                // Only bit 0x01 changes, and the other style bits are kept. Example: 0x08 with
                // bold set to true gives 0x09.
                set => FontStyle = (byte)(value ? FontStyle | 0x01 : FontStyle & ~0x01);
            }

            [XmlIgnore]
            public bool FontStyleShadow
            {
                get => (FontStyle & 0x08) != 0;
                // Example: 0x09 with shadow set to false gives 0x01.
                set => FontStyle = (byte)(value ? FontStyle | 0x08 : FontStyle & ~0x08);
            }

            private byte _TextAlign;
            [XmlAttribute]
            public byte TextAlign
            {
                get => _TextAlign;
                // TextHAlign and TextVAlign are views over this byte, so they are notified here
                // too.
                set => SetProperty(v => { _TextAlign = v; RaisePropertyChanged(nameof(TextHAlign)); RaisePropertyChanged(nameof(TextVAlign)); }, _TextAlign, value);
            }

            [XmlIgnore]
            public HorizontalAlignment TextHAlign
            {
                // The low nibble is returned as it is. A byte holding two horizontal bits casts to
                // an enum value with no name.
                get => (HorizontalAlignment)(TextAlign & 0x0F);
                // Keeps the vertical nibble. Example: 0x21 set to Right gives 0x24.
                set => TextAlign = (byte)((TextAlign & 0xF0) | (byte)value);
            }

            [XmlIgnore]
            public VerticalAlignment TextVAlign
            {
                get => (VerticalAlignment)(TextAlign & 0xF0);
                // Keeps the horizontal nibble. Example: 0x21 set to Bottom gives 0x41.
                set => TextAlign = (byte)((TextAlign & 0x0F) | (byte)value);
            }
            #endregion

            #region 色
            /// <summary>
            /// Colours are AARRGGBB ints as made by ToArgb, so opaque colours are negative, for
            /// example -1 for opaque white.
            /// </summary>
            private int _ForegroundColor;
            [XmlAttribute]
            public int ForegroundColor
            {
                get => _ForegroundColor;
                set => SetProperty(v => _ForegroundColor = v, _ForegroundColor, value);
            }

            private int _BackgroundColor;
            [XmlAttribute]
            public int BackgroundColor
            {
                get => _BackgroundColor;
                set => SetProperty(v => _BackgroundColor = v, _BackgroundColor, value);
            }

            private int _BorderColor;
            [XmlAttribute]
            public int BorderColor
            {
                get => _BorderColor;
                set => SetProperty(v => _BorderColor = v, _BorderColor, value);
            }

            private BRUSH_DIRECTION _BrushDirection;
            [XmlAttribute]
            public BRUSH_DIRECTION BrushDirection
            {
                get => _BrushDirection;
                set => SetProperty(v => _BrushDirection = v, _BrushDirection, value);
            }

            /// <summary>
            /// The XML has no wrapper element. Each pattern is a sibling BrushPattern element
            /// directly under ControlLayout.
            /// </summary>
            private ObservableCollection<BrushPattern> _BrushPatternList;
            [XmlElement("BrushPattern")]
            public ObservableCollection<BrushPattern> BrushPatternList
            {
                get => _BrushPatternList;
                set => SetProperty(ref _BrushPatternList, value);
            }

            /// <summary>
            /// The selected colours are written for both grids and calendars, under different jids.
            /// </summary>
            private int _SelectedForegroundColor;
            [XmlAttribute]
            public int SelectedForegroundColor
            {
                get => _SelectedForegroundColor;
                set => SetProperty(v => _SelectedForegroundColor = v, _SelectedForegroundColor, value);
            }

            /// <summary>
            /// Sliders also write this value as their selected colour.
            /// </summary>
            private int _SelectedBackgroundColor;
            [XmlAttribute]
            public int SelectedBackgroundColor
            {
                get => _SelectedBackgroundColor;
                set => SetProperty(v => _SelectedBackgroundColor = v, _SelectedBackgroundColor, value);
            }

            private int _SelectedBorderColor;
            [XmlAttribute]
            public int SelectedBorderColor
            {
                get => _SelectedBorderColor;
                set => SetProperty(v => _SelectedBorderColor = v, _SelectedBorderColor, value);
            }

            /// <summary>
            /// The header colours are shared by grids and calendars. Only calendars write the
            /// header brush direction and patterns.
            /// </summary>
            private int _HeaderForegroundColor;
            [XmlAttribute]
            public int HeaderForegroundColor
            {
                get => _HeaderForegroundColor;
                set => SetProperty(v => _HeaderForegroundColor = v, _HeaderForegroundColor, value);
            }

            private int _HeaderBackgroundColor;
            [XmlAttribute]
            public int HeaderBackgroundColor
            {
                get => _HeaderBackgroundColor;
                set => SetProperty(v => _HeaderBackgroundColor = v, _HeaderBackgroundColor, value);
            }

            private int _HeaderBorderColor;
            [XmlAttribute]
            public int HeaderBorderColor
            {
                get => _HeaderBorderColor;
                set => SetProperty(v => _HeaderBorderColor = v, _HeaderBorderColor, value);
            }

            private BRUSH_DIRECTION _HeaderBrushDirection;
            [XmlAttribute]
            public BRUSH_DIRECTION HeaderBrushDirection
            {
                get => _HeaderBrushDirection;
                set => SetProperty(v => _HeaderBrushDirection = v, _HeaderBrushDirection, value);
            }

            private ObservableCollection<BrushPattern> _HeaderBrushPatternList;
            [XmlElement("HeaderBrushPattern")]
            public ObservableCollection<BrushPattern> HeaderBrushPatternList
            {
                get => _HeaderBrushPatternList;
                set => SetProperty(ref _HeaderBrushPatternList, value);
            }

            private int _DotwHeaderForegroundColor;
            [XmlAttribute]
            public int DotwHeaderForegroundColor
            {
                get => _DotwHeaderForegroundColor;
                set => SetProperty(v => _DotwHeaderForegroundColor = v, _DotwHeaderForegroundColor, value);
            }

            private int _DotwHeaderBackgroundColor;
            [XmlAttribute]
            public int DotwHeaderBackgroundColor
            {
                get => _DotwHeaderBackgroundColor;
                set => SetProperty(v => _DotwHeaderBackgroundColor = v, _DotwHeaderBackgroundColor, value);
            }

            private int _DotwHeaderBorderColor;
            [XmlAttribute]
            public int DotwHeaderBorderColor
            {
                get => _DotwHeaderBorderColor;
                set => SetProperty(v => _DotwHeaderBorderColor = v, _DotwHeaderBorderColor, value);
            }

            private int _TimeHeaderForegroundColor;
            [XmlAttribute]
            public int TimeHeaderForegroundColor
            {
                get => _TimeHeaderForegroundColor;
                set => SetProperty(v => _TimeHeaderForegroundColor = v, _TimeHeaderForegroundColor, value);
            }

            private int _TimeHeaderBackgroundColor;
            [XmlAttribute]
            public int TimeHeaderBackgroundColor
            {
                get => _TimeHeaderBackgroundColor;
                set => SetProperty(v => _TimeHeaderBackgroundColor = v, _TimeHeaderBackgroundColor, value);
            }

            private int _TimeHeaderBorderColor;
            [XmlAttribute]
            public int TimeHeaderBorderColor
            {
                get => _TimeHeaderBorderColor;
                set => SetProperty(v => _TimeHeaderBorderColor = v, _TimeHeaderBorderColor, value);
            }

            /// <summary>
            /// Written for both grids and calendars.
            /// </summary>
            private int _EvenRowsBackgroundColor;
            [XmlAttribute]
            public int EvenRowsBackgroundColor
            {
                get => _EvenRowsBackgroundColor;
                set => SetProperty(v => _EvenRowsBackgroundColor = v, _EvenRowsBackgroundColor, value);
            }

            /// <summary>
            /// The button colours are the check mark colours of check boxes and radio buttons too.
            /// </summary>
            private int _ButtonForegroundColor;
            [XmlAttribute]
            public int ButtonForegroundColor
            {
                get => _ButtonForegroundColor;
                set => SetProperty(v => _ButtonForegroundColor = v, _ButtonForegroundColor, value);
            }

            private int _ButtonBackgroundColor;
            [XmlAttribute]
            public int ButtonBackgroundColor
            {
                get => _ButtonBackgroundColor;
                set => SetProperty(v => _ButtonBackgroundColor = v, _ButtonBackgroundColor, value);
            }

            private int _ButtonBorderColor;
            [XmlAttribute]
            public int ButtonBorderColor
            {
                get => _ButtonBorderColor;
                set => SetProperty(v => _ButtonBorderColor = v, _ButtonBorderColor, value);
            }

            private int _TodayForegroundColor;
            [XmlAttribute]
            public int TodayForegroundColor
            {
                get => _TodayForegroundColor;
                set => SetProperty(v => _TodayForegroundColor = v, _TodayForegroundColor, value);
            }

            private int _TodayBackgroundColor;
            [XmlAttribute]
            public int TodayBackgroundColor
            {
                get => _TodayBackgroundColor;
                set => SetProperty(v => _TodayBackgroundColor = v, _TodayBackgroundColor, value);
            }

            private int _OthersMonthForegroundColor;
            [XmlAttribute]
            public int OthersMonthForegroundColor
            {
                get => _OthersMonthForegroundColor;
                set => SetProperty(v => _OthersMonthForegroundColor = v, _OthersMonthForegroundColor, value);
            }

            private int _OthersMonthBackgroundColor;
            [XmlAttribute]
            public int OthersMonthBackgroundColor
            {
                get => _OthersMonthBackgroundColor;
                set => SetProperty(v => _OthersMonthBackgroundColor = v, _OthersMonthBackgroundColor, value);
            }

            private int _DisabledForegroundColor;
            [XmlAttribute]
            public int DisabledForegroundColor
            {
                get => _DisabledForegroundColor;
                set => SetProperty(v => _DisabledForegroundColor = v, _DisabledForegroundColor, value);
            }

            private int _DisabledBackgroundColor;
            [XmlAttribute]
            public int DisabledBackgroundColor
            {
                get => _DisabledBackgroundColor;
                set => SetProperty(v => _DisabledBackgroundColor = v, _DisabledBackgroundColor, value);
            }

            private int _DisabledBorderColor;
            [XmlAttribute]
            public int DisabledBorderColor
            {
                get => _DisabledBorderColor;
                set => SetProperty(v => _DisabledBorderColor = v, _DisabledBorderColor, value);
            }

            /// <summary>
            /// Check boxes and radio buttons write this as their disabled check mark colour.
            /// Calendars do not write it.
            /// </summary>
            private int _DisabledButtonForegroundColor;
            [XmlAttribute]
            public int DisabledButtonForegroundColor
            {
                get => _DisabledButtonForegroundColor;
                set => SetProperty(v => _DisabledButtonForegroundColor = v, _DisabledButtonForegroundColor, value);
            }

            private BRUSH_DIRECTION _DisabledBrushDirection;
            [XmlAttribute]
            public BRUSH_DIRECTION DisabledBrushDirection
            {
                get => _DisabledBrushDirection;
                set => SetProperty(v => _DisabledBrushDirection = v, _DisabledBrushDirection, value);
            }

            private ObservableCollection<BrushPattern> _DisabledBrushPatternList;
            [XmlElement("DisabledBrushPattern")]
            public ObservableCollection<BrushPattern> DisabledBrushPatternList
            {
                get => _DisabledBrushPatternList;
                set => SetProperty(ref _DisabledBrushPatternList, value);
            }

            /// <summary>
            /// Written for every control type among the common properties.
            /// </summary>
            private int _PlaceHolderForegroundColor;
            [XmlAttribute]
            public int PlaceHolderForegroundColor
            {
                get => _PlaceHolderForegroundColor;
                set => SetProperty(v => _PlaceHolderForegroundColor = v, _PlaceHolderForegroundColor, value);
            }

            /// <summary>
            /// The seven weekday colours are written only for calendar types.
            /// </summary>
            private int _OptionColorSun;
            [XmlAttribute]
            public int OptionColorSun
            {
                get => _OptionColorSun;
                set => SetProperty(v => _OptionColorSun = v, _OptionColorSun, value);
            }

            private int _OptionColorMon;
            [XmlAttribute]
            public int OptionColorMon
            {
                get => _OptionColorMon;
                set => SetProperty(v => _OptionColorMon = v, _OptionColorMon, value);
            }

            private int _OptionColorTue;
            [XmlAttribute]
            public int OptionColorTue
            {
                get => _OptionColorTue;
                set => SetProperty(v => _OptionColorTue = v, _OptionColorTue, value);
            }

            private int _OptionColorWed;
            [XmlAttribute]
            public int OptionColorWed
            {
                get => _OptionColorWed;
                set => SetProperty(v => _OptionColorWed = v, _OptionColorWed, value);
            }

            private int _OptionColorThu;
            [XmlAttribute]
            public int OptionColorThu
            {
                get => _OptionColorThu;
                set => SetProperty(v => _OptionColorThu = v, _OptionColorThu, value);
            }

            private int _OptionColorFri;
            [XmlAttribute]
            public int OptionColorFri
            {
                get => _OptionColorFri;
                set => SetProperty(v => _OptionColorFri = v, _OptionColorFri, value);
            }

            private int _OptionColorSat;
            [XmlAttribute]
            public int OptionColorSat
            {
                get => _OptionColorSat;
                set => SetProperty(v => _OptionColorSat = v, _OptionColorSat, value);
            }
            #endregion

            #region 画像
            private byte[] _PictImage;
            /// <summary>
            /// base64Binary stores the bytes as Base64 text in an element of its own, and a null
            /// array writes no element.
            /// </summary>
            [XmlElement(DataType = "base64Binary")]
            public byte[] PictImage
            {
                get => _PictImage;
                set => SetProperty(v => _PictImage = v, _PictImage, value);
            }

            /// <summary>
            /// All four images are written for every control type, not only checkable ones. A null
            /// image gives a zero-length record.
            /// </summary>
            private byte[] _CheckedPictImage;
            [XmlElement(DataType = "base64Binary")]
            public byte[] CheckedPictImage
            {
                get => _CheckedPictImage;
                set => SetProperty(v => _CheckedPictImage = v, _CheckedPictImage, value);
            }

            private byte[] _DisabledPictImage;
            [XmlElement(DataType = "base64Binary")]
            public byte[] DisabledPictImage
            {
                get => _DisabledPictImage;
                set => SetProperty(v => _DisabledPictImage = v, _DisabledPictImage, value);
            }

            private byte[] _CheckedDisabledPictImage;
            [XmlElement(DataType = "base64Binary")]
            public byte[] CheckedDisabledPictImage
            {
                get => _CheckedDisabledPictImage;
                set => SetProperty(v => _CheckedDisabledPictImage = v, _CheckedDisabledPictImage, value);
            }

            /// <summary>
            /// Same encoding as TextAlign.
            /// </summary>
            private byte _PictAlign;
            [XmlAttribute]
            public byte PictAlign
            {
                get => _PictAlign;
                set => SetProperty(v => { _PictAlign = v; RaisePropertyChanged(nameof(PictHAlign)); RaisePropertyChanged(nameof(PictVAlign)); }, _PictAlign, value);
            }

            [XmlIgnore]
            public HorizontalAlignment PictHAlign
            {
                get => (HorizontalAlignment)(PictAlign & 0x0F);
                set => PictAlign = (byte)((PictAlign & 0xF0) | (byte)value);
            }

            [XmlIgnore]
            public VerticalAlignment PictVAlign
            {
                get => (VerticalAlignment)(PictAlign & 0xF0);
                set => PictAlign = (byte)((PictAlign & 0x0F) | (byte)value);
            }

            /// <summary>
            /// Written as one byte, so UNIFIT values above 255 would be cut short in the file.
            /// </summary>
            private UNIFIT _PictFit;
            [XmlAttribute]
            public UNIFIT PictFit
            {
                get => _PictFit;
                set => SetProperty(v => _PictFit = v, _PictFit, value);
            }
            #endregion

            #region 表とカレンダー
            /// <summary>
            /// The line flags, cut sizes and divider size are written for grids and calendars
            /// alike.
            /// </summary>
            private bool _BorderLine;
            [XmlAttribute]
            public bool BorderLine
            {
                get => _BorderLine;
                set => SetProperty(v => _BorderLine = v, _BorderLine, value);
            }

            private bool _VerticalLine;
            [XmlAttribute]
            public bool VerticalLine
            {
                get => _VerticalLine;
                set => SetProperty(v => _VerticalLine = v, _VerticalLine, value);
            }

            private bool _HorizontalLine;
            [XmlAttribute]
            public bool HorizontalLine
            {
                get => _HorizontalLine;
                set => SetProperty(v => _HorizontalLine = v, _HorizontalLine, value);
            }

            private short _LeftCutSize;
            [XmlAttribute]
            public short LeftCutSize
            {
                get => _LeftCutSize;
                set => SetProperty(v => _LeftCutSize = v, _LeftCutSize, value);
            }

            private short _TopCutSize;
            [XmlAttribute]
            public short TopCutSize
            {
                get => _TopCutSize;
                set => SetProperty(v => _TopCutSize = v, _TopCutSize, value);
            }

            private short _RightCutSize;
            [XmlAttribute]
            public short RightCutSize
            {
                get => _RightCutSize;
                set => SetProperty(v => _RightCutSize = v, _RightCutSize, value);
            }

            private short _BottomCutSize;
            [XmlAttribute]
            public short BottomCutSize
            {
                get => _BottomCutSize;
                set => SetProperty(v => _BottomCutSize = v, _BottomCutSize, value);
            }

            private short _DividerSize;
            [XmlAttribute]
            public short DividerSize
            {
                get => _DividerSize;
                set => SetProperty(v => _DividerSize = v, _DividerSize, value);
            }

            /// <summary>
            /// Only calendars write the divider margin. Grids write DividerSize alone.
            /// </summary>
            private short _DividerMargin;
            [XmlAttribute]
            public short DividerMargin
            {
                get => _DividerMargin;
                set => SetProperty(v => _DividerMargin = v, _DividerMargin, value);
            }

            private bool _CalendarPreNextButton;
            [XmlAttribute]
            public bool CalendarPreNextButton
            {
                get => _CalendarPreNextButton;
                set => SetProperty(v => _CalendarPreNextButton = v, _CalendarPreNextButton, value);
            }

            private bool _CalendarSimpleDraw;
            [XmlAttribute]
            public bool CalendarSimpleDraw
            {
                get => _CalendarSimpleDraw;
                set => SetProperty(v => _CalendarSimpleDraw = v, _CalendarSimpleDraw, value);
            }

            /// <summary>
            /// A short, written with length 2. Only calendars write it.
            /// </summary>
            private short _CalendarScheduleRowCount;
            [XmlAttribute]
            public short CalendarScheduleRowCount
            {
                get => _CalendarScheduleRowCount;
                set => SetProperty(v => _CalendarScheduleRowCount = v, _CalendarScheduleRowCount, value);
            }

            /// <summary>
            /// Calendar buttons: 0 or 1.
            /// </summary>
            private int _ButtonType;
            /// <summary>
            /// An int, written with length 4, unlike the short-sized calendar values next to it.
            /// </summary>
            [XmlAttribute]
            public int ButtonType
            {
                get => _ButtonType;
                set => SetProperty(v => _ButtonType = v, _ButtonType, value);
            }

            /// <summary>
            /// Same encoding as TextAlign.
            /// </summary>
            private byte _DayAlign;
            [XmlAttribute]
            public byte DayAlign
            {
                get => _DayAlign;
                // Unlike TextAlign and PictAlign, this setter raises no extra notices, because
                // DayAlign has no split properties.
                set => SetProperty(v => _DayAlign = v, _DayAlign, value);
            }
            #endregion

            public ControlLayout()
            {
                // Every layout built through this constructor gets a new id, including ones the
                // XmlSerializer builds. Clone does not call it and keeps the id.
                LayoutId = Util.GenerateUniId();
                // The lists start empty, never null, so SetupParent, Clone and GetPatternBytes can
                // loop over a new layout.
                BrushPatternList = new ObservableCollection<BrushPattern>();
                HeaderBrushPatternList = new ObservableCollection<BrushPattern>();
                DisabledBrushPatternList = new ObservableCollection<BrushPattern>();
            }

            /// <summary>
            /// A layout for the control at the top left corner, with black text centred vertically
            /// on white. Callers set the size.
            /// </summary>
            public static ControlLayout CreateDefaultLayout(UniControl control)
            {
                // The size defaults to 100 x 40 and the font to 14. LayoutId comes from the
                // constructor, so each call gives a distinct id.
                return new ControlLayout
                {
                    ModelId = control.UniId,
                    Width = 100,
                    Height = 40,
                    FontSize = 14,
                    TextAlign = (byte)HorizontalAlignment.Left | (byte)VerticalAlignment.Middle,
                    PictAlign = (byte)HorizontalAlignment.Center | (byte)VerticalAlignment.Middle,
                    ForegroundColor = System.Windows.Media.Colors.Black.ToArgb(),
                    BackgroundColor = System.Windows.Media.Colors.White.ToArgb(),
                    BorderColor = System.Windows.Media.Colors.Gray.ToArgb(),
                };
            }

            /// <summary>
            /// A copy with the same LayoutId and its own brush pattern lists and images.
            /// </summary>
            public ControlLayout Clone()
            {
                // MemberwiseClone copies ParentLayout and LayoutId as they are. The lists and
                // arrays below are replaced so that edits to the copy do not reach the original.
                var cloned = (ControlLayout)MemberwiseClone();
                // A null entry stays null in the copy through p?.Clone().
                cloned.BrushPatternList = new ObservableCollection<BrushPattern>(BrushPatternList.Select(p => p?.Clone()));
                cloned.HeaderBrushPatternList = new ObservableCollection<BrushPattern>(HeaderBrushPatternList.Select(p => p?.Clone()));
                cloned.DisabledBrushPatternList = new ObservableCollection<BrushPattern>(DisabledBrushPatternList.Select(p => p?.Clone()));
                // A byte array clone is a full copy, because its elements are values.
                cloned.PictImage = (byte[])PictImage?.Clone();
                cloned.CheckedPictImage = (byte[])CheckedPictImage?.Clone();
                cloned.DisabledPictImage = (byte[])DisabledPictImage?.Clone();
                cloned.CheckedDisabledPictImage = (byte[])CheckedDisabledPictImage?.Clone();
                return cloned;
            }

            public void SetupParent(FormLayout parent)
            {
                // Rollbacker follows the parent's. A null parent clears both.
                ParentLayout = parent;
                Rollbacker = parent?.Rollbacker;
                // Patterns get the form layout as their parent, not this control layout.
                foreach (var p in BrushPatternList)
                    p.SetupParent(parent);
                foreach (var p in HeaderBrushPatternList)
                    p.SetupParent(parent);
                foreach (var p in DisabledBrushPatternList)
                    p.SetupParent(parent);
            }

            protected internal override void MarkSaved()
            {
                base.MarkSaved();
                Util.MarkSaved(BrushPatternList);
                Util.MarkSaved(HeaderBrushPatternList);
                Util.MarkSaved(DisabledBrushPatternList);
            }

            /// <summary>
            /// Dirty when this layout or any pattern in the three lists is dirty.
            /// </summary>
            public override bool CheckDirty()
            {
                return IsDirty || Util.CheckDirty(BrushPatternList)
                    || Util.CheckDirty(HeaderBrushPatternList)
                    || Util.CheckDirty(DisabledBrushPatternList);
            }

            public override void FinishInitialization()
            {
                this.SubscribeObserver(BrushPatternList);
                this.SubscribeObserver(HeaderBrushPatternList);
                this.SubscribeObserver(DisabledBrushPatternList);

                foreach (var p in BrushPatternList)
                    p.FinishInitialization();
                foreach (var p in HeaderBrushPatternList)
                    p.FinishInitialization();
                foreach (var p in DisabledBrushPatternList)
                    p.FinishInitialization();

                // Runs after the patterns have finished their own setup, so they are marked saved
                // along with this layout.
                MarkSaved();
            }

            /// <summary>
            /// Only the layout's own id counts; ModelId belongs to its control.
            /// </summary>
            public bool UniIdExists(long uniId)
            {
                // 0 never matches, so a caller cannot find a layout by an unset id.
                return uniId != 0 && uniId == LayoutId;
            }

            /// <summary>
            /// The corners (x1, y1) and (x2, y2) of the box around the layout. With angleEnabled the
            /// rectangle is first turned by Angle about its centre, so the box encloses what is
            /// drawn.
            /// </summary>
            public (double x1, double y1, double x2, double y2) BoundingBox(bool angleEnabled)
            {
                // With no rotation the box is the rectangle itself.
                if (!angleEnabled || Angle == 0)
                {
                    return (Left, Top, Left + Width, Top + Height);
                }
                var center = Rectangle.Center();
                // All four corners are turned, because which one is extreme depends on the angle.
                // Example: 100x40 turned 90 degrees gives a 40x100 box about the same centre.
                var corners = new[]
                {
                    Util.Rotate(Left, Top, Angle, center.X, center.Y),
                    Util.Rotate(Left + Width, Top, Angle, center.X, center.Y),
                    Util.Rotate(Left, Top + Height, Angle, center.X, center.Y),
                    Util.Rotate(Left + Width, Top + Height, Angle, center.X, center.Y),
                };
                return (corners.Min(c => c.x), corners.Min(c => c.y), corners.Max(c => c.x), corners.Max(c => c.y));
            }

            /// <summary>
            /// Edges count as inside. With angleEnabled the point is turned back by Angle about the
            /// centre first, so a rotated control is hit where it is drawn.
            /// </summary>
            public bool IsInsideControl(double x, double y, bool angleEnabled)
            {
                if (angleEnabled && Angle != 0)
                {
                    var center = Rectangle.Center();
                    (x, y) = Util.Rotate(x, y, -Angle, center.X, center.Y);
                }
                // A negative Width or Height leaves no point inside.
                return Left <= x && x <= Left + Width && Top <= y && y <= Top + Height;
            }

            /// <summary>
            /// Writes the layout as one object under its control type's CONTROL_LAYOUT id, with the
            /// form layout as parent and its place in that layout's list as index. ParentLayout must
            /// be set, and its form must hold the control.
            /// </summary>
            public void BinarySerialize(Stream stream)
            {
                // If the form or the control is not found, the type is UNKNOWN. No case below
                // matches it, so only the common properties are written under CONTROL_LAYOUT. A
                // null ParentLayout throws.
                var controlType = ParentLayout.ParentForm?.ControlList.FirstOrDefault(c => c.UniId == ModelId)?.ControlType ?? CONTROL_TYPE.UNKNOWN;
                var unijid = UNIJID.CONTROL_LAYOUT;
                // The properties are collected in memory first, so WriteObject can put the payload
                // length in the header.
                using (var temp = new MemoryStream())
                {
                    // ModelId goes as a long property: length 8, tag 3.
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_MODEL_ID, ModelId);
                    // Position, size and angle are doubles, written with length 8 and tag 4.
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_LEFT, Left);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_TOP, Top);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_WIDTH, Width);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_HEIGHT, Height);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_ANGLE, Angle);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BORDER_WIDTH, BorderLength);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_ROUND_RADIUS, RoundRadius);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_THICKNESS, Thickness);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_FOREGROUND_COLOR, ForegroundColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_COLOR, BackgroundColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BORDER_COLOR, BorderColor);
                    // Enum values are cast to byte, so BRUSH_DIRECTION values must stay below 256.
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_BRUSH_DIRECTION, (byte)BrushDirection);
                    // An empty pattern list gives a zero-length array, which writes the same
                    // record as a null one.
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_BRUSH_PATTERNS, GetPatternBytes(BrushPatternList));
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_DISABLED_FOREGROUND_COLOR, DisabledForegroundColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_DISABLED_BACKGROUND_COLOR, DisabledBackgroundColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_DISABLED_BORDER_COLOR, DisabledBorderColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_DISABLED_BACKGROUND_BRUSH_DIRECTION, (byte)DisabledBrushDirection);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_DISABLED_BACKGROUND_BRUSH_PATTERNS, GetPatternBytes(DisabledBrushPatternList));
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PLACE_HOLDER_COLOR, PlaceHolderForegroundColor);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_FONT_INDEX, FontIndex);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_FONT_SIZE, FontSize);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_FONT_STYLE, FontStyle);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_TEXT_ALIGN, TextAlign);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PICT_ALIGN, PictAlign);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PICT_FIT, (byte)PictFit);
                    // A null image writes length 0 with tag 2 and no payload.
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_PICT, PictImage);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_PICT_CHECKED, CheckedPictImage);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_PICT_DISABLED, DisabledPictImage);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_BACKGROUND_PICT_CHECKED_DISABLED, CheckedDisabledPictImage);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PADDING_LEFT, PaddingLeft);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PADDING_TOP, PaddingTop);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PADDING_RIGHT, PaddingRight);
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_PADDING_BOTTOM, PaddingBottom);

                    // As in UniControl.BinarySerialize, each type swaps in its own id and adds its
                    // own properties after the common ones.
                    switch (controlType)
                    {
                        // BUTTON, LABEL, TEXT, COMBO, SUBFORM, WEBVIEW and DRAWVIEW change only
                        // the id and add no properties.
                        case CONTROL_TYPE.BUTTON:
                            unijid = UNIJID.CONTROL_LAYOUT_BUTTON;
                            break;
                        case CONTROL_TYPE.LABEL:
                            unijid = UNIJID.CONTROL_LAYOUT_LABEL;
                            break;
                        case CONTROL_TYPE.TEXT:
                            unijid = UNIJID.CONTROL_LAYOUT_TEXT;
                            break;
                        case CONTROL_TYPE.GRID:
                            unijid = UNIJID.CONTROL_LAYOUT_GRID;
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_SELECTED_FOREGROUND_COLOR, SelectedForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_SELECTED_BACKGROUND_COLOR, SelectedBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_SELECTED_BORDER_COLOR, SelectedBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_HEADER_FOREGROUND_COLOR, HeaderForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_HEADER_BACKGROUND_COLOR, HeaderBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_HEADER_BORDER_COLOR, HeaderBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_EVEN_ROWS_COLOR, EvenRowsBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_BORDER_LINE, BorderLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_VERTICAL_LINE, VerticalLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_HORIZONTAL_LINE, HorizontalLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_LEFT_CUT_SIZE, LeftCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_TOP_CUT_SIZE, TopCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_RIGHT_CUT_SIZE, RightCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_BOTTOM_CUT_SIZE, BottomCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_GRID_DIVIDER_SIZE, DividerSize);
                            break;
                        case CONTROL_TYPE.CHECK:
                            unijid = UNIJID.CONTROL_LAYOUT_CHECK;
                            // The button foreground colours serve as the check mark colours.
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CHECK_CHECKED_COLOR, ButtonForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CHECK_DISABLED_CHECKED_COLOR, DisabledButtonForegroundColor);
                            break;
                        case CONTROL_TYPE.RADIO:
                            unijid = UNIJID.CONTROL_LAYOUT_RADIO;
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_RADIO_CHECKED_COLOR, ButtonForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_RADIO_DISABLED_CHECKED_COLOR, DisabledButtonForegroundColor);
                            break;
                        case CONTROL_TYPE.SLIDER:
                            unijid = UNIJID.CONTROL_LAYOUT_SLIDER;
                            // The slider's selected colour is taken from SelectedBackgroundColor.
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_SLIDER_SELECTED_COLOR, SelectedBackgroundColor);
                            break;
                        case CONTROL_TYPE.COMBO:
                            unijid = UNIJID.CONTROL_LAYOUT_COMBO;
                            break;
                        case CONTROL_TYPE.CALENDAR_MONTH:
                        case CONTROL_TYPE.CALENDAR_WEEK:
                        case CONTROL_TYPE.CALENDAR_DAY:
                        case CONTROL_TYPE.CALENDAR_WEEK2:
                        case CONTROL_TYPE.CALENDAR_RESERVE:
                            // All five calendar types share one property list. Only the object id
                            // differs.
                            unijid = controlType == CONTROL_TYPE.CALENDAR_MONTH ? UNIJID.CONTROL_LAYOUT_CALENDAR_MONTH
                                : controlType == CONTROL_TYPE.CALENDAR_WEEK ? UNIJID.CONTROL_LAYOUT_CALENDAR_WEEK
                                : controlType == CONTROL_TYPE.CALENDAR_DAY ? UNIJID.CONTROL_LAYOUT_CALENDAR_DAY
                                : controlType == CONTROL_TYPE.CALENDAR_WEEK2 ? UNIJID.CONTROL_LAYOUT_CALENDAR_WEEK2
                                : UNIJID.CONTROL_LAYOUT_CALENDAR_RESERVE;
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HEADER_FOREGROUND_COLOR, HeaderForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HEADER_BACKGROUND_COLOR, HeaderBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HEADER_BORDER_COLOR, HeaderBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HEADER_BRUSH_DIRECTION, (byte)HeaderBrushDirection);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HEADER_BRUSH_PATTERNS, GetPatternBytes(HeaderBrushPatternList));
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SELECTED_FOREGROUND_COLOR, SelectedForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SELECTED_BACKGROUND_COLOR, SelectedBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SELECTED_BORDER_COLOR, SelectedBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_FOREGROUND_COLOR, DotwHeaderForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_BACKGROUND_COLOR, DotwHeaderBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_BORDER_COLOR, DotwHeaderBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TIME_HEADER_FOREGROUND_COLOR, TimeHeaderForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TIME_HEADER_BACKGROUND_COLOR, TimeHeaderBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TIME_HEADER_BORDER_COLOR, TimeHeaderBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BUTTON_FOREGROUND_COLOR, ButtonForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BUTTON_BACKGROUND_COLOR, ButtonBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BUTTON_BORDER_COLOR, ButtonBorderColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TODAY_FOREGROUND_COLOR, TodayForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TODAY_BACKGROUND_COLOR, TodayBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_OTHERS_MONTH_FOREGROUND_COLOR, OthersMonthForegroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_OTHERS_MONTH_BACKGROUND_COLOR, OthersMonthBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_EVEN_ROWS_COLOR, EvenRowsBackgroundColor);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SUN_DATE_COLOR, OptionColorSun);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_MON_DATE_COLOR, OptionColorMon);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TUE_DATE_COLOR, OptionColorTue);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_WED_DATE_COLOR, OptionColorWed);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_THU_DATE_COLOR, OptionColorThu);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_FRI_DATE_COLOR, OptionColorFri);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SAT_DATE_COLOR, OptionColorSat);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_PRENEXT_BUTTON, CalendarPreNextButton);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SIMPLE_DRAW, CalendarSimpleDraw);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_SCHEDULE_ROW_COUNT, CalendarScheduleRowCount);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BORDER_LINE, BorderLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_VERTICAL_LINE, VerticalLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_HORIZONTAL_LINE, HorizontalLine);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_LEFT_CUT_SIZE, LeftCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_TOP_CUT_SIZE, TopCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_RIGHT_CUT_SIZE, RightCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BOTTOM_CUT_SIZE, BottomCutSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DIVIDER_SIZE, DividerSize);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DIVIDER_MARGIN, DividerMargin);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_BUTTON_TYPE, ButtonType);
                            temp.WriteProperty(UNIJID.CONTROL_LAYOUT_CALENDAR_DAY_ALIGN, DayAlign);
                            break;
                        case CONTROL_TYPE.SUBFORM:
                            unijid = UNIJID.CONTROL_LAYOUT_SUBFORM;
                            break;
                        case CONTROL_TYPE.WEBVIEW:
                            unijid = UNIJID.CONTROL_LAYOUT_WEBVIEW;
                            break;
                        case CONTROL_TYPE.DRAWVIEW:
                            unijid = UNIJID.CONTROL_LAYOUT_DRAWVIEW;
                            break;
                    }

                    // LayoutId goes in as uniId and the parent's LayoutId as parentId. The index
                    // is -1 if this layout is not in the parent's list.
                    stream.WriteObject(unijid, LayoutId, ParentLayout.LayoutId, ParentLayout.ControlLayoutList.IndexOf(this), temp);
                }
            }

            /// <summary>
            /// Eight bytes per pattern, laid out as FormLayout writes its own patterns.
            /// </summary>
            private static byte[] GetPatternBytes(ObservableCollection<BrushPattern> patterns)
            {
                // Example: three patterns give 24 bytes, and an empty list gives an empty array.
                var bytes = new byte[patterns.Count * 8];
                for (int i = 0; i < patterns.Count; i++)
                {
                    // The 8-byte stride holds only while Color and Percent are both 4-byte values.
                    // Wider types would make CopyTo throw. A null entry throws here.
                    BitConverter.GetBytes(patterns[i].Color).CopyTo(bytes, i * 8);
                    BitConverter.GetBytes(patterns[i].Percent).CopyTo(bytes, i * 8 + sizeof(int));
                }
                return bytes;
            }
        }
    }
}
