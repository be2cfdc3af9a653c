/*
 * Holds the shared keys, option enums and fixed binary layouts for the SyvaRel code. UNIJID is a
 * uint key space: its top byte groups entries by kind, and its lower bytes number the properties
 * within each kind. Three byte-sized enums give small option sets. Every struct uses sequential
 * layout with Pack = 1, so fields sit in declaration order with no padding and must match whatever
 * reads them byte for byte. Text and data are carried as an IntPtr immediately followed by an int
 * size field, so the memory behind each pointer belongs to the caller and must stay valid while
 * the struct is in use.
 */
using System;
using System.Runtime.InteropServices;
namespace SyvaRel
{
    /// <summary>
    /// The top byte of each key picks a kind: 0x01 project, 0x02 resource, 0x04 global variable,
    /// 0x11 form, 0x12 form layout, 0x13 control, 0x14 control layout, 0x21 table, 0x22 field, 0x31
    /// method, 0x32 logic and 0x33 param. The entry for the kind itself has its low 24 bits zero.
    /// For example, FORM_NAME 0x11000400 masked with 0xFF000000 gives 0x11000000, which is FORM.
    /// Every value here is below 0x34000000, so each one also fits in a signed int.
    /// </summary>
    public enum UNIJID : uint
    {
        /// <summary>
        /// Project keys are listed in ascending order and mostly step by 0x100 in the lower 16 bits
        /// (ID 0x0100, NAME 0x0200, START_FORM_ID 0x0300), which leaves the low byte at zero.
        /// </summary>
        PROJECT = 0x01000000, PROJECT_ID = 0x01000100, PROJECT_NAME = 0x01000200, PROJECT_START_FORM_ID = 0x01000300,
        PROJECT_ICON = 0x01000400, PROJECT_TITLE_BAR = 0x01001100, PROJECT_STATUS_BAR = 0x01001200,
        /// <summary>
        /// PROJECT_WINDOWSMENU_BAR uses 0x1350, so ordering by value places it between the
        /// navigation bar key (0x1300) and the orientation key (0x1400).
        /// </summary>
        PROJECT_NAVIGATION_BAR = 0x01001300, PROJECT_WINDOWSMENU_BAR = 0x01001350,
        PROJECT_ORIENTATION = 0x01001400, PROJECT_OUTPUT_DEBUG_LOG = 0x01001500,
        PROJECT_FIT = 0x01001600, PROJECT_SQLITE_INMEMORY = 0x01002100,
        PROJECT_SQLITE_KEY = 0x01002200, PROJECT_ACCEPTS_TAB = 0x01003100,
        PROJECT_DIALOG_CANCEL_TOUCH_OUTSIDE = 0x01003200,
        PROJECT_DIALOG_CLEAR_VISIBLE = 0x01003300,
        /// <summary>
        /// The 0xE1xx to 0xE4xx slots are used only by *_METHOD_ID keys of the project, form and
        /// base control groups. The same offsets recur across kinds: PROJECT_OPEN_METHOD_ID
        /// 0x0100E100 and FORM_OPEN_METHOD_ID 0x1100E100 differ only in the top byte.
        /// </summary>
        PROJECT_OPEN_METHOD_ID = 0x0100E100,
        PROJECT_CLOSE_METHOD_ID = 0x0100E200,
        /// <summary>
        /// RESOURCE_PDF, RESOURCE_MP4 and RESOURCE_MP3 differ from RESOURCE only in the low byte
        /// (0x01 to 0x03), so masking any of them with 0xFFFFFF00 returns RESOURCE. ID, KEYWORD and
        /// DATA use the usual 0x100 steps.
        /// </summary>
        RESOURCE = 0x02000000, RESOURCE_PDF = 0x02000001, RESOURCE_MP4 = 0x02000002,
        RESOURCE_MP3 = 0x02000003, RESOURCE_ID = 0x02000100, RESOURCE_KEYWORD = 0x02000200, RESOURCE_DATA = 0x02000300,
        GLOBAL_VARIABLE = 0x04000000, GLOBAL_VARIABLE_ID = 0x04000100,
        GLOBAL_VARIABLE_NAME = 0x04000200, GLOBAL_VARIABLE_INITIAL_VALUE = 0x04000300,
        /// <summary>
        /// FORM_DATALINK_TYPE (0x2100) and FORM_TABLE_ID (0x2200) have the same lower 16 bits as
        /// CONTROL_DATALINK_TYPE and CONTROL_TABLE_ID, 0x13002100 and 0x13002200.
        /// </summary>
        FORM = 0x11000000, FORM_ID = 0x11000100, FORM_CONTROL_ID_LIST = 0x11000200, FORM_LAYOUT_ID_LIST = 0x11000300, FORM_NAME = 0x11000400,
        FORM_DATALINK_TYPE = 0x11002100, FORM_TABLE_ID = 0x11002200, FORM_RELATION_TABLE_FILTER = 0x11002300, FORM_RELATION_TABLE_SORT = 0x11002400,
        FORM_INSERTABLE = 0x11002500, FORM_UPDATE_DELAY = 0x11002600,
        FORM_OPEN_METHOD_ID = 0x1100E100, FORM_CLOSE_METHOD_ID = 0x1100E200, FORM_ROTATE_METHOD_ID = 0x1100E300, FORM_BACK_KEY_METHOD_ID = 0x1100E400,
        FORM_LAYOUT = 0x12000000, FORM_LAYOUT_ID = 0x12000100, FORM_LAYOUT_MODEL_ID = 0x12000200, FORM_LAYOUT_CONTROL_ID_LIST = 0x12000300,
        FORM_LAYOUT_WIDTH = 0x12001100, FORM_LAYOUT_HEIGHT = 0x12001200,
        /// <summary>
        /// The form layout brush direction and brush patterns keys use 0x2400 and 0x2500, the same
        /// offsets as CONTROL_LAYOUT_BACKGROUND_BRUSH_DIRECTION and
        /// CONTROL_LAYOUT_BACKGROUND_BRUSH_PATTERNS.
        /// </summary>
        FORM_LAYOUT_BACKGROUND_COLOR = 0x12002100, FORM_LAYOUT_BACKGROUND_PICT = 0x12002200, FORM_LAYOUT_BACKGROUND_PICT_ALIGN = 0x12002300,
        FORM_LAYOUT_BACKGROUND_BRUSH_DIRECTION = 0x12002400,
        FORM_LAYOUT_BACKGROUND_BRUSH_PATTERNS = 0x12002500,
        FORM_LAYOUT_TRANSPARENT_IMAGE = 0x12002600,
        /// <summary>
        /// Base control keys keep the second byte at 0x00 (values 0x1300xxxx). This separates them
        /// from kind-specific keys, which start at 0x13010000.
        /// </summary>
        CONTROL = 0x13000000, CONTROL_ID = 0x13000100, CONTROL_NAME = 0x13000200, CONTROL_TYPE = 0x13000300, CONTROL_ENABLED = 0x13000400, CONTROL_VISIBLE = 0x13000500, CONTROL_REQUIRED = 0x13000600,
        CONTROL_MULTILINE = 0x13000700, CONTROL_LAYOUT_ID_LIST = 0x13000800,
        CONTROL_CONTENT = 0x13001100, CONTROL_FORMAT_TEXT = 0x13001200,
        /// <summary>
        /// CONTROL_LABEL_TEXT at 0x1300 is followed by four keys that refine it through the low
        /// byte in 0x10 steps (0x1310 to 0x1340). Masking any of the five with 0xFFFFFF00 gives
        /// 0x13001300.
        /// </summary>
        CONTROL_LABEL_TEXT = 0x13001300, CONTROL_LABEL_DATA_TYPE = 0x13001310, CONTROL_LABEL_TABLE_ID = 0x13001320,
        CONTROL_LABEL_FIELD_ID = 0x13001330, CONTROL_LABEL_TABLE_FILTER = 0x13001340,
        CONTROL_WRAPPING = 0x13001400, CONTROL_TAG = 0x13001500, CONTROL_BOUND = 0x13001600, CONTROL_ELLIPSIS = 0x13001700,
        CONTROL_DRAW_RESOURCE = 0x13001800,
        /// <summary>
        /// The placeholder keys repeat the label pattern at slot 0x1900, with the same offsets:
        /// 0x10 data type, 0x20 table, 0x30 field and 0x40 filter.
        /// </summary>
        CONTROL_PLACE_HOLDER_TEXT = 0x13001900, CONTROL_PLACE_HOLDER_DATA_TYPE = 0x13001910, CONTROL_PLACE_HOLDER_TABLE_ID = 0x13001920,
        CONTROL_PLACE_HOLDER_FIELD_ID = 0x13001930, CONTROL_PLACE_HOLDER_TABLE_FILTER = 0x13001940,
        CONTROL_DATALINK_TYPE = 0x13002100, CONTROL_TABLE_ID = 0x13002200, CONTROL_FIELD_ID = 0x13002300,
        CONTROL_RELATION_TABLE_FILTER = 0x13002400, CONTROL_RELATION_TABLE_SORT = 0x13002500,
        /// <summary>
        /// The kind-specific method keys sit in their own kind's range rather than in the E1xx
        /// slots, for example CONTROL_TEXT_DETECT_SUFFIX_METHOD_ID 0x13040700 and
        /// CONTROL_CALENDAR_ONDRAW_METHOD_ID 0x13103000.
        /// </summary>
        CONTROL_METHOD_ID = 0x1300E100, CONTROL_LONGPRESS_METHOD_ID = 0x1300E200, CONTROL_DOWNTIMING_METHOD_ID = 0x1300E300,
        /// <summary>
        /// This is the only key in the 0xF1xx slot range, which lies above the method-id slots.
        /// </summary>
        CONTROL_EXCEL_EMBEDDED_VALUE = 0x1300F100,
        /// <summary>
        /// A kind marker puts the control kind in the second byte and zeros the lower 16 bits:
        /// button 0x01, label 0x02, grid 0x03, text 0x04, check 0x05, radio 0x06, slider 0x07,
        /// combo 0x08, calendar 0x10, subform 0x21, webview 0x51 and drawview 0x52. Masking a
        /// kind's property with 0xFFFF0000 gives its marker; for example,
        /// CONTROL_BUTTON_NEXT_FORM_ID 0x13010200 gives CONTROL_BUTTON.
        /// </summary>
        CONTROL_BUTTON = 0x13010000, CONTROL_BUTTON_TYPE = 0x13010100, CONTROL_BUTTON_NEXT_FORM_ID = 0x13010200,
        /// <summary>
        /// CONTROL_LABEL has no keys of its own under 0x1302xxxx. The label-named keys
        /// (CONTROL_LABEL_TEXT and its companions) are in the base range.
        /// </summary>
        CONTROL_LABEL = 0x13020000,
        CONTROL_GRID = 0x13030000, CONTROL_GRID_COL_HEADER = 0x13030100,
        CONTROL_GRID_ROW_HEADER = 0x13030200, CONTROL_GRID_ROW_SELECT = 0x13030300,
        /// <summary>
        /// SHOW_ROW_COUNT_DOUBLE (0x0410) refines SHOW_ROW_COUNT (0x0400) through the low byte.
        /// </summary>
        CONTROL_GRID_SHOW_ROW_COUNT = 0x13030400, CONTROL_GRID_SHOW_ROW_COUNT_DOUBLE = 0x13030410,
        CONTROL_GRID_COLUMN_ID_LIST = 0x13030500,
        /// <summary>
        /// Grid columns form a nested group inside the grid range: the column marker is 0x13031000,
        /// and its keys step by 0x100 from 0x1100 to 0x1500. CONTROL_GRID_COLUMN_ID_LIST stays at
        /// the grid's own 0x0500.
        /// </summary>
        CONTROL_GRID_COLUMN = 0x13031000, CONTROL_GRID_COLUMN_ID = 0x13031100,
        CONTROL_GRID_COLUMN_FIELD_ID = 0x13031200, CONTROL_GRID_COLUMN_WIDTH = 0x13031300,
        CONTROL_GRID_COLUMN_TEXT_ALIGN = 0x13031400, CONTROL_GRID_COLUMN_FORMAT_TEXT = 0x13031500,
        CONTROL_TEXT = 0x13040000, CONTROL_TEXT_INPUT_TYPE = 0x13040100,
        /// <summary>
        /// MAX_LENGTH_UNIT (0x0210), and SUFFIX_OPTION (0x0610) further down, each refine the key
        /// just before them through the low byte.
        /// </summary>
        CONTROL_TEXT_MAX_LENGTH = 0x13040200, CONTROL_TEXT_MAX_LENGTH_UNIT = 0x13040210,
        CONTROL_TEXT_PASSWORD = 0x13040300, CONTROL_TEXT_POPUP = 0x13040400,
        /// <summary>
        /// The three system font keys share slot 0x05xx through low bytes 0x10, 0x20 and 0x30. No
        /// key uses 0x13040500 itself.
        /// </summary>
        CONTROL_TEXT_USE_SYSTEM_FONT_ANDROID = 0x13040510, CONTROL_TEXT_USE_SYSTEM_FONT_IOS = 0x13040520,
        CONTROL_TEXT_USE_SYSTEM_FONT_WINDOWS = 0x13040530,
        CONTROL_TEXT_SUFFIX = 0x13040600, CONTROL_TEXT_SUFFIX_OPTION = 0x13040610,
        CONTROL_TEXT_DETECT_SUFFIX_METHOD_ID = 0x13040700,
        CONTROL_CHECK = 0x13050000, CONTROL_CHECK_TRUE_VALUE = 0x13050100, CONTROL_CHECK_FALSE_VALUE = 0x13050200,
        CONTROL_RADIO = 0x13060000, CONTROL_RADIO_GROUP = 0x13060100,
        CONTROL_SLIDER = 0x13070000, CONTROL_SLIDER_TYPE = 0x13070100,
        CONTROL_SLIDER_MIN = 0x13070200, CONTROL_SLIDER_MAX = 0x13070300, CONTROL_SLIDER_QUANTITY = 0x13070400,
        CONTROL_COMBO = 0x13080000, CONTROL_COMBO_RELATION_TABLE = 0x13080100,
        CONTROL_COMBO_BLANK_LINE = 0x13080200, CONTROL_COMBO_ROW_COUNT = 0x13080300,
        CONTROL_COMBO_LIST_TABLE_ID = 0x13080400, CONTROL_COMBO_LIST_KEY_FIELD_ID = 0x13080500,
        CONTROL_COMBO_LIST_VALUE_FIELD_ID = 0x13080600, CONTROL_COMBO_LIST_TEXT = 0x13080700,
        CONTROL_CALENDAR = 0x13100000, CONTROL_CALENDAR_FROM_FIELD_ID = 0x13100100,
        CONTROL_CALENDAR_TO_FIELD_ID = 0x13100200,
        CONTROL_CALENDAR_TEXT_FIELD_ID = 0x13100300, CONTROL_CALENDAR_DAYOFWEEK_DISPLAY = 0x13100400,
        CONTROL_CALENDAR_DAYOFWEEK_NUMBER = 0x13100500, CONTROL_CALENDAR_CELLCOLOR_FIELD_ID = 0x13100600,
        CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID = 0x13100610, CONTROL_CALENDAR_ALLDAYTASK_FIELD_ID = 0x13100700,
        CONTROL_CALENDAR_ICON_FIELD_ID = 0x13100800, CONTROL_CALENDAR_GROUPID_FIELD_ID = 0x13100900,
        /// <summary>
        /// After GROUPID_FIELD_ID (0x0900) the next calendar key is 0x1000, so the digits run 09
        /// then 10 and skip 0A to 0F.
        /// </summary>
        CONTROL_CALENDAR_GROUPLIST_TEXT = 0x13101000, CONTROL_CALENDAR_CORE_STARTTIME = 0x13101100,
        CONTROL_CALENDAR_CORE_ENDTIME = 0x13101200, CONTROL_CALENDAR_HEADER_FORMAT = 0x13101300, CONTROL_CALENDAR_FILL_CURRENTDATE = 0x13101400, 
        CONTROL_CALENDAR_CELLICON_FIELD_ID = 0x13101500, CONTROL_CALENDAR_TIME_POSITION = 0x13101600,
        /// <summary>
        /// The color-condition keys form one block from 0x2000 to 0x2700, starting with
        /// CONTROL_CALENDAR_COLOR_TABLE_ID.
        /// </summary>
        CONTROL_CALENDAR_COLOR_TABLE_ID = 0x13102000, CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID = 0x13102100,
        CONTROL_CALENDAR_CONDITION_TO_FIELD_ID = 0x13102200, CONTROL_CALENDAR_CONDITIONS_FIELD_ID = 0x13102300,
        CONTROL_CALENDAR_CONDITION_COLOR_FIELD_ID = 0x13102400, CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID = 0x13102500,
        CONTROL_CALENDAR_CONDITION_CONTENT_FIELD_ID = 0x13102600, CONTROL_CALENDAR_CONDITION_CONTENT_FONT_COLOR_FIELD_ID = 0x13102700,
        CONTROL_CALENDAR_ONDRAW_METHOD_ID = 0x13103000,
        /// <summary>
        /// The calendar variants (month, week, day, week2, reserve) take second bytes 0x11 to 0x15,
        /// directly after the generic calendar's 0x10. Masking any variant with 0xFFF00000 gives
        /// CONTROL_CALENDAR, 0x13100000.
        /// </summary>
        CONTROL_CALENDAR_MONTH = 0x13110000, CONTROL_CALENDAR_WEEK = 0x13120000,
        CONTROL_CALENDAR_DAY = 0x13130000, CONTROL_CALENDAR_WEEK2 = 0x13140000, CONTROL_CALENDAR_RESERVE = 0x13150000,
         /// <summary>
         /// Of the variants, only RESERVE has keys of its own here, from 0x13150100 to 0x13150500.
         /// </summary>
         CONTROL_CALENDAR_RESERVE_COLUMN_NUMBER = 0x13150100, CONTROL_CALENDAR_RESERVE_HEADER_FIELD_ID = 0x13150200,
        CONTROL_CALENDAR_RESERVE_HEADER_HEIGHT = 0x13150300, CONTROL_CALENDAR_RESERVE_HEADER_WORDING_TABLE_ID = 0x13150400,
        CONTROL_CALENDAR_RESERVE_HEADER_WORDING_FIELD_ID = 0x13150500,

        /// <summary>
        /// The subform mode keys, from list mode to swipe sensitivity, use 0x1010 to 0x1070 in 0x10
        /// steps. The two swipe method ids are in that run rather than in the E1xx slots.
        /// </summary>
        CONTROL_SUBFORM = 0x13210000, CONTROL_SUBFORM_SUBFORM_ID = 0x13210100,
        CONTROL_SUBFORM_HEADER_ID = 0x13210200, CONTROL_SUBFORM_FOOTER_ID = 0x13210300,
        CONTROL_SUBFORM_LISTMODE = 0x13211010, CONTROL_SUBFORM_PINCHINOUT = 0x13211020,
        CONTROL_SUBFORM_MIN_SCALE = 0x13211030, CONTROL_SUBFORM_MAX_SCALE = 0x13211040,
        CONTROL_SUBFORM_SWIPE_UP_METHOD_ID = 0x13211050, CONTROL_SUBFORM_SWIPE_DOWN_METHOD_ID = 0x13211060, CONTROL_SUBFORM_SWIPE_ACTION_SENSITIVITY = 0x13211070, 
        CONTROL_WEBVIEW = 0x13510000, CONTROL_WEBVIEW_ZOOM = 0x13510100, CONTROL_WEBVIEW_LINK_EXBROWSER = 0x13510200,

        /// <summary>
        /// The drawview keys step by 0x100 from 0x0100 to 0x1300, jumping from 0x0900 straight to
        /// 0x1000 as the calendar keys do.
        /// </summary>
        CONTROL_DRAWVIEW = 0x13520000, CONTROL_DRAWVIEW_TYPE = 0x13520100, CONTROL_DRAWVIEW_BACK_IMAGE = 0x13520200,
        CONTROL_DRAWVIEW_MARKER = 0x13520300, CONTROL_DRAWVIEW_PALETTE = 0x13520400, CONTROL_DRAWVIEW_PEN_SIZE = 0x13520500,
        CONTROL_DRAWVIEW_SHORT = 0x13520600, CONTROL_DRAWVIEW_HIDE = 0x13520700,
        CONTROL_DRAWVIEW_FINGER = 0x13520800, CONTROL_DRAWVIEW_PEN = 0x13520900,
        CONTROL_DRAWVIEW_GRAB = 0x13521000, CONTROL_DRAWVIEW_ZOOM = 0x13521100, CONTROL_DRAWVIEW_TRASH = 0x13521200, 
        CONTROL_DRAWVIEW_JSON_ENV = 0x13521300,

        /// <summary>
        /// Adding 0x01000000 to any control kind marker or calendar variant listed here gives its
        /// layout marker; for example, CONTROL_GRID 0x13030000 becomes CONTROL_LAYOUT_GRID
        /// 0x14030000. The base layout keys group by their third hex digit: 0x1xxx shape and size,
        /// 0x2xxx colors and brushes, 0x3xxx font, 0x4xxx picture placement, 0x5xxx background
        /// pictures and 0x6xxx padding and margin.
        /// </summary>
        CONTROL_LAYOUT = 0x14000000, CONTROL_LAYOUT_ID = 0x14000100, CONTROL_LAYOUT_MODEL_ID = 0x14000200,
        CONTROL_LAYOUT_SHAPE_TYPE = 0x14001000, CONTROL_LAYOUT_LEFT = 0x14001100, CONTROL_LAYOUT_TOP = 0x14001200,
        CONTROL_LAYOUT_WIDTH = 0x14001300, CONTROL_LAYOUT_HEIGHT = 0x14001400,
        CONTROL_LAYOUT_BORDER_WIDTH = 0x14001500, CONTROL_LAYOUT_ROUND_RADIUS = 0x14001600, CONTROL_LAYOUT_THICKNESS = 0x14001700,
        CONTROL_LAYOUT_ANGLE = 0x14001800,
        CONTROL_LAYOUT_FOREGROUND_COLOR = 0x14002100, CONTROL_LAYOUT_BACKGROUND_COLOR = 0x14002200, CONTROL_LAYOUT_BORDER_COLOR = 0x14002300,
        CONTROL_LAYOUT_BACKGROUND_BRUSH_DIRECTION = 0x14002400, CONTROL_LAYOUT_BACKGROUND_BRUSH_PATTERNS = 0x14002500,
        /// <summary>
        /// The disabled keys (0x2600 to 0x2A00) repeat the normal foreground, background, border,
        /// brush direction and brush patterns keys (0x2100 to 0x2500) in the same order, 0x500
        /// higher; for example, BORDER_COLOR 0x2300 becomes DISABLED_BORDER_COLOR 0x2800.
        /// </summary>
        CONTROL_LAYOUT_DISABLED_FOREGROUND_COLOR = 0x14002600, CONTROL_LAYOUT_DISABLED_BACKGROUND_COLOR = 0x14002700, CONTROL_LAYOUT_DISABLED_BORDER_COLOR = 0x14002800,
        CONTROL_LAYOUT_DISABLED_BACKGROUND_BRUSH_DIRECTION = 0x14002900, CONTROL_LAYOUT_DISABLED_BACKGROUND_BRUSH_PATTERNS = 0x14002A00, CONTROL_LAYOUT_PLACE_HOLDER_COLOR = 0x14002B00,
        CONTROL_LAYOUT_FONT_INDEX = 0x14003100, CONTROL_LAYOUT_FONT_SIZE = 0x14003200, CONTROL_LAYOUT_FONT_STYLE = 0x14003300,
        CONTROL_LAYOUT_TEXT_ALIGN = 0x14003400,
        CONTROL_LAYOUT_PICT_ALIGN = 0x14004100,
        CONTROL_LAYOUT_PICT_FIXED_LEFT = 0x14004200, CONTROL_LAYOUT_PICT_FIXED_TOP = 0x14004300, CONTROL_LAYOUT_PICT_FIXED_RIGHT = 0x14004400, CONTROL_LAYOUT_PICT_FIXED_BOTTOM = 0x14004500,
        CONTROL_LAYOUT_PICT_FIT = 0x14004600,
        CONTROL_LAYOUT_BACKGROUND_PICT = 0x14005100,
        CONTROL_LAYOUT_BACKGROUND_PICT_CHECKED = 0x14005200, CONTROL_LAYOUT_BACKGROUND_PICT_DISABLED = 0x14005300, CONTROL_LAYOUT_BACKGROUND_PICT_CHECKED_DISABLED = 0x14005400,
        /// <summary>
        /// Padding and margin keys both run left, top, right, bottom, and each margin key is the
        /// matching padding key plus 0x400 (PADDING_LEFT 0x6100 becomes MARGIN_LEFT 0x6500).
        /// </summary>
        CONTROL_LAYOUT_PADDING_LEFT = 0x14006100, CONTROL_LAYOUT_PADDING_TOP = 0x14006200, CONTROL_LAYOUT_PADDING_RIGHT = 0x14006300, CONTROL_LAYOUT_PADDING_BOTTOM = 0x14006400,
        CONTROL_LAYOUT_MARGIN_LEFT = 0x14006500, CONTROL_LAYOUT_MARGIN_TOP = 0x14006600, CONTROL_LAYOUT_MARGIN_RIGHT = 0x14006700, CONTROL_LAYOUT_MARGIN_BOTTOM = 0x14006800,
        CONTROL_LAYOUT_BUTTON = 0x14010000, CONTROL_LAYOUT_BUTTON_TYPE = 0x14011100,
        CONTROL_LAYOUT_LABEL = 0x14020000,
        CONTROL_LAYOUT_GRID = 0x14030000, CONTROL_LAYOUT_GRID_SELECTED_FOREGROUND_COLOR = 0x14031100, CONTROL_LAYOUT_GRID_SELECTED_BACKGROUND_COLOR = 0x14031200,
        CONTROL_LAYOUT_GRID_SELECTED_BORDER_COLOR = 0x14031300, CONTROL_LAYOUT_GRID_HEADER_FOREGROUND_COLOR = 0x14032100, CONTROL_LAYOUT_GRID_HEADER_BACKGROUND_COLOR = 0x14032200,
        CONTROL_LAYOUT_GRID_HEADER_BORDER_COLOR = 0x14032210, CONTROL_LAYOUT_GRID_EVEN_ROWS_COLOR = 0x14032300, CONTROL_LAYOUT_GRID_COLUMN_ID_LIST = 0x14032400,
        /// <summary>
        /// The grid line, cut size and divider keys (0x3100 to 0x3800) appear again in the calendar
        /// layout at 0x1000 higher; for example, GRID_LEFT_CUT_SIZE 0x14033400 corresponds to
        /// CALENDAR_LEFT_CUT_SIZE 0x14104400.
        /// </summary>
        CONTROL_LAYOUT_GRID_BORDER_LINE = 0x14033100, CONTROL_LAYOUT_GRID_VERTICAL_LINE = 0x14033200, CONTROL_LAYOUT_GRID_HORIZONTAL_LINE = 0x14033300,
        CONTROL_LAYOUT_GRID_LEFT_CUT_SIZE = 0x14033400, CONTROL_LAYOUT_GRID_TOP_CUT_SIZE = 0x14033500, CONTROL_LAYOUT_GRID_RIGHT_CUT_SIZE = 0x14033600,
        CONTROL_LAYOUT_GRID_BOTTOM_CUT_SIZE = 0x14033700, CONTROL_LAYOUT_GRID_DIVIDER_SIZE = 0x14033800,
        CONTROL_LAYOUT_GRID_COLUMN = 0x14033000, CONTROL_LAYOUT_GRID_COLUMN_WIDTH = 0x14033100,
        CONTROL_LAYOUT_TEXT = 0x14040000,
        /// <summary>
        /// The check and radio layouts use the same offsets (0x2100 checked color, 0x2200 disabled
        /// checked color) and differ only in the kind byte, 0x05 versus 0x06.
        /// </summary>
        CONTROL_LAYOUT_CHECK = 0x14050000, CONTROL_LAYOUT_CHECK_CHECKED_COLOR = 0x14052100, CONTROL_LAYOUT_CHECK_DISABLED_CHECKED_COLOR = 0x14052200,
        CONTROL_LAYOUT_RADIO = 0x14060000, CONTROL_LAYOUT_RADIO_CHECKED_COLOR = 0x14062100, CONTROL_LAYOUT_RADIO_DISABLED_CHECKED_COLOR = 0x14062200,
        CONTROL_LAYOUT_SLIDER = 0x14070000, CONTROL_LAYOUT_SLIDER_TYPE = 0x14071100, CONTROL_LAYOUT_SLIDER_SELECTED_COLOR = 0x14072100,
        CONTROL_LAYOUT_COMBO = 0x14080000, CONTROL_LAYOUT_COMBO_DROPDOWN_FOREGROUND_COLOR = 0x14082100, CONTROL_LAYOUT_COMBO_DROPDOWN_BACKGROUND_COLOR = 0x14082200,

        CONTROL_LAYOUT_CALENDAR = 0x14100000, CONTROL_LAYOUT_CALENDAR_HEADER_FOREGROUND_COLOR = 0x14102100, CONTROL_LAYOUT_CALENDAR_HEADER_BACKGROUND_COLOR = 0x14102200,
        /// <summary>
        /// The header group refines slot 0x2200 through the low byte: border 0x2210, brush
        /// direction 0x2220 and brush patterns 0x2230.
        /// </summary>
        CONTROL_LAYOUT_CALENDAR_HEADER_BORDER_COLOR = 0x14102210, CONTROL_LAYOUT_CALENDAR_HEADER_BRUSH_DIRECTION = 0x14102220, 
        CONTROL_LAYOUT_CALENDAR_HEADER_BRUSH_PATTERNS = 0x14102230, CONTROL_LAYOUT_CALENDAR_SELECTED_BACKGROUND_COLOR = 0x14102300, CONTROL_LAYOUT_CALENDAR_SELECTED_FOREGROUND_COLOR = 0x14102310, 
        /// <summary>
        /// Slot 0x24xx holds eleven keys from 0x2400 to 0x24A0 in 0x10 steps with no gaps: the
        /// day-of-week header, time header, button and today keys.
        /// </summary>
        CONTROL_LAYOUT_CALENDAR_SELECTED_BORDER_COLOR = 0x14102320, CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_BACKGROUND_COLOR = 0x14102400, CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_FOREGROUND_COLOR = 0x14102410, 
        CONTROL_LAYOUT_CALENDAR_DOTW_HEADER_BORDER_COLOR = 0x14102420, CONTROL_LAYOUT_CALENDAR_TIME_HEADER_FOREGROUND_COLOR = 0x14102430, 
        CONTROL_LAYOUT_CALENDAR_TIME_HEADER_BACKGROUND_COLOR = 0x14102440, CONTROL_LAYOUT_CALENDAR_TIME_HEADER_BORDER_COLOR = 0x14102450, CONTROL_LAYOUT_CALENDAR_BUTTON_FOREGROUND_COLOR = 0x14102460, 
        CONTROL_LAYOUT_CALENDAR_BUTTON_BACKGROUND_COLOR = 0x14102470, CONTROL_LAYOUT_CALENDAR_BUTTON_BORDER_COLOR = 0x14102480, CONTROL_LAYOUT_CALENDAR_TODAY_FOREGROUND_COLOR = 0x14102490, 
        CONTROL_LAYOUT_CALENDAR_TODAY_BACKGROUND_COLOR = 0x141024A0, CONTROL_LAYOUT_CALENDAR_OTHERS_MONTH_BACKGROUND_COLOR = 0x14102500,
        /// <summary>
        /// The weekday date colors run Sunday to Saturday from 0x2600 to 0x2C00, so the key is
        /// 0x14102600 plus the index × 0x100, counting Sunday as 0. For example, Wednesday (index
        /// 3) is 0x14102900.
        /// </summary>
        CONTROL_LAYOUT_CALENDAR_OTHERS_MONTH_FOREGROUND_COLOR = 0x14102510, CONTROL_LAYOUT_CALENDAR_EVEN_ROWS_COLOR = 0x14102520, CONTROL_LAYOUT_CALENDAR_SUN_DATE_COLOR = 0x14102600, 
        CONTROL_LAYOUT_CALENDAR_MON_DATE_COLOR = 0x14102700, CONTROL_LAYOUT_CALENDAR_TUE_DATE_COLOR = 0x14102800, CONTROL_LAYOUT_CALENDAR_WED_DATE_COLOR = 0x14102900, 
        CONTROL_LAYOUT_CALENDAR_THU_DATE_COLOR = 0x14102A00, CONTROL_LAYOUT_CALENDAR_FRI_DATE_COLOR = 0x14102B00, CONTROL_LAYOUT_CALENDAR_SAT_DATE_COLOR = 0x14102C00, 
        CONTROL_LAYOUT_CALENDAR_TIME_SCALE_SIZE = 0x14103100, CONTROL_LAYOUT_CALENDAR_PRENEXT_BUTTON = 0x14103200, CONTROL_LAYOUT_CALENDAR_SIMPLE_DRAW = 0x14103300,
        CONTROL_LAYOUT_CALENDAR_SCHEDULE_ROW_COUNT = 0x14103400, CONTROL_LAYOUT_CALENDAR_BORDER_LINE = 0x14104100, CONTROL_LAYOUT_CALENDAR_VERTICAL_LINE = 0x14104200, 
        CONTROL_LAYOUT_CALENDAR_HORIZONTAL_LINE = 0x14104300, CONTROL_LAYOUT_CALENDAR_LEFT_CUT_SIZE = 0x14104400, CONTROL_LAYOUT_CALENDAR_TOP_CUT_SIZE = 0x14104500, 
        CONTROL_LAYOUT_CALENDAR_RIGHT_CUT_SIZE = 0x14104600, CONTROL_LAYOUT_CALENDAR_BOTTOM_CUT_SIZE = 0x14104700, CONTROL_LAYOUT_CALENDAR_DIVIDER_SIZE = 0x14104800, 
        CONTROL_LAYOUT_CALENDAR_DIVIDER_MARGIN = 0x14104900, CONTROL_LAYOUT_CALENDAR_BUTTON_TYPE = 0x14104A00, CONTROL_LAYOUT_CALENDAR_DAY_ALIGN = 0x14104B00,
        CONTROL_LAYOUT_CALENDAR_MONTH = 0x14110000, CONTROL_LAYOUT_CALENDAR_WEEK = 0x14120000, CONTROL_LAYOUT_CALENDAR_DAY = 0x14130000, CONTROL_LAYOUT_CALENDAR_WEEK2 = 0x14140000, 
        CONTROL_LAYOUT_CALENDAR_RESERVE = 0x14150000,

        /// <summary>
        /// The subform layout keys at 0x0100 to 0x0300 share their low offsets with
        /// CONTROL_SUBFORM_SUBFORM_ID, HEADER_ID and FOOTER_ID.
        /// </summary>
        CONTROL_LAYOUT_SUBFORM = 0x14210000, CONTROL_LAYOUT_SUBFORM_LAYOUT_ID = 0x14210100, CONTROL_LAYOUT_SUBFORM_HEADER_LAYOUT_ID = 0x14210200, CONTROL_LAYOUT_SUBFORM_FOOTER_LAYOUT_ID = 0x14210300,
        CONTROL_LAYOUT_WEBVIEW = 0x14510000,

        CONTROL_LAYOUT_DRAWVIEW = 0x14520000,
        /// <summary>
        /// TABLE_FIELD_ID_LIST takes slot 0x0200, the same slot as FORM_CONTROL_ID_LIST in the form
        /// group and METHOD_LOGIC_ID_LIST in the method group.
        /// </summary>
        TABLE = 0x21000000, TABLE_ID = 0x21000100, TABLE_FIELD_ID_LIST = 0x21000200,
        TABLE_LOGICAL_NAME = 0x21000300, TABLE_PHYSICAL_NAME = 0x21000400,
        TABLE_BOOT_INITIALIZE = 0x21001100, TABLE_INIT_DATA = 0x21001200, TABLE_INIT_DATA_ROW_COUNT = 0x21001300,

        /// <summary>
        /// The field keys step by 0x100 from 0x0100 to 0x0800 and have no low-byte sub-keys.
        /// </summary>
        FIELD = 0x22000000, FIELD_ID = 0x22000100, FIELD_LOGICAL_NAME = 0x22000200, FIELD_PHYSICAL_NAME = 0x22000300,
        FIELD_TYPE = 0x22000400, FIELD_LENGTH = 0x22000500, FIELD_NULLABLE = 0x22000600, FIELD_DEFAULT = 0x22000700, FIELD_PRIMARY_KEY = 0x22000800,

        METHOD = 0x31000000, METHOD_ID = 0x31000100, METHOD_LOGIC_ID_LIST = 0x31000200, METHOD_NAME = 0x31000300,
        LOGIC = 0x32000000, LOGIC_ID = 0x32000100, LOGIC_COMPONENT_ID = 0x32000200, LOGIC_PARAM_ID_LIST = 0x32000300, LOGIC_NAME = 0x32000400,
        /// <summary>
        /// PARAM_TARGET_ID1 and PARAM_TARGET_ID2 are separate 0x100 slots (0x0300 and 0x0400), not
        /// a low-byte pair.
        /// </summary>
        PARAM = 0x33000000, PARAM_ID = 0x33000100, PARAM_TYPE = 0x33000200, PARAM_TARGET_ID1 = 0x33000300,
        PARAM_TARGET_ID2 = 0x33000400, PARAM_VALUE = 0x33000500
    }

    /// <summary>
    /// No member is 0, so a zeroed byte or default(UNI_PROP_TYPE) matches none of the four names.
    /// Because it has no access modifier, this enum is internal to the assembly, unlike the public
    /// UNIJID.
    /// </summary>
    enum UNI_PROP_TYPE : byte
    {
        TEXT = 0x01, BLOB = 0x02, INT = 0x03, DOUBLE = 0x04
    }

    /// <summary>
    /// UNSPECIFIED is 0, so a zero-initialized value reads as UNSPECIFIED. The bytes 0x05 to 0x08,
    /// between the orientations and PROJECT_VALUE, have no name, and casting such a byte gives an
    /// unnamed value rather than throwing.
    /// </summary>
    public enum UNI_ORIENTATION : byte
    {
        UNSPECIFIED = 0x00, PORTRAIT = 0x01, LANDSCAPE = 0x02, REVERSE_PORTRAIT = 0x03, REVERSE_LANDSCAPE = 0x04, PROJECT_VALUE = 0x09,
    }

    public enum UNI_FIT : byte
    {
        /// <summary>
        /// ASPECT_FIT is 0, so it is the default for an unset field of this type.
        /// </summary>
        ASPECT_FIT = 0x00, FILL = 0x01
    }

    /// <summary>
    /// Pack = 1 removes alignment padding. In a 64-bit process, int (4) + IntPtr (8) + int (4)
    /// gives 16 bytes; default packing would put name at offset 8 and round the size up to 24. In a
    /// 32-bit process the size is 12 either way.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UniDevComPortCloseInfo
    {
        public int result;
        public IntPtr name;
        public int nameSize;
    };

    /// <summary>
    /// In a 64-bit process, execName is at offset 0, execNameSize at 8 and threadType at 12, for 16
    /// bytes in total; in a 32-bit process the total is 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevAsyncExecInfo
    {
        public IntPtr execName;
        public int execNameSize;
        public int threadType;
    };

    /// <summary>
    /// One pointer/size pair: 12 bytes in a 64-bit process and 8 in a 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevClientInfo
    {
        public IntPtr hostName;
        public int hostNamesize;
    }

    /// <summary>
    /// In a 64-bit process, param starts at offset 12, which is unaligned because of packing, and
    /// the struct totals 24 bytes (16 in a 32-bit process).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevCallApplicationInfo
    {
        public IntPtr appName;
        public int appNameSize;
        public IntPtr param;
        public int paramSize;
    };

    /// <summary>
    /// Only two ints, so the struct is 8 bytes on any platform and holds no memory that needs an
    /// owner.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevChangeFormSizeInfo
    {
        public int width;
        public int height;
    };

    /// <summary>
    /// A single int: 4 bytes on any platform.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevAbortProjectInfo
    {
        public int errorCode;
    };

    /// <summary>
    /// Two leading ints, seven pointer/size pairs and a trailing timeout give 8 + 7 × 12 + 4 = 96
    /// bytes in a 64-bit process, with timeout at offset 92. In a 32-bit process the size is 8 + 7
    /// × 8 + 4 = 68.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevBleInfo
    {
        public int time;  // Scan time [ms] - Command execution time [ms]
        public int type;

        public IntPtr szUUID; // UUID of device to be searched.Comma delimited.
        public int nUUIDSize;
        public IntPtr szAddr; // When specifying the MAC address of the device to search for
        public int nAddrSize;
        public IntPtr szName; // When specifying the DeviceName of the device to search for 
        public int nNameSize;
        public IntPtr szUUIDService; // The UUID of the service to search for when searching for a service.
        public int nUUIDServiceSize;
        public IntPtr szUUIDChara; // The UUID of the characteristics to search for is retrieved when searching for characteristics.
        public int nUUIDCharaSize;
        public IntPtr szData; // Data to write when writing characteristics.
        public int nDataSize;
        /// <summary>
        /// As the comment says, szValue carries returned data, so its buffer must stay allocated
        /// until the read has finished.
        /// </summary>
        public IntPtr szValue; // Data returned when reading characteristics
        public int nValueSize;
        public int timeout;
    };

    /// <summary>
    /// In a 64-bit process the offsets are result 0, name 4, nameSize 12, the five serial ints 16
    /// to 32, suffix 36 and suffixSize 44, for 48 bytes in total; in a 32-bit process the total is
    /// 40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevComPortOpenInfo
    {
        public int result;
        public IntPtr name;
        public int nameSize;
        public int baudRate;
        public int parity;
        public int dataBits;
        public int stopBits;
        public int recvSize;
        public IntPtr suffix;
        public int suffixSize;
    }

    /// <summary>
    /// In a 64-bit process the offsets are result 0, name 4, nameSize 12, data 16 and dataSize 24,
    /// for 28 bytes; in a 32-bit process the total is 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UniDevComPortSendInfo
    {
        public int result;
        public IntPtr name;
        public int nameSize;
        public IntPtr data;
        public int dataSize;
    }

    /// <summary>
    /// Six pointer/size pairs: 72 bytes in a 64-bit process, with attach at offset 60, and 48 bytes
    /// in a 32-bit process.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevCreateNewMailInfo
    {
        public IntPtr to;  // Destination address
        public int toSize;
        public IntPtr cc;  // Carbon copy (CC)
        public int ccSize;
        public IntPtr bcc;  // BCC
        public int bccSize;
        public IntPtr subject;
        public int subjectSize;
        public IntPtr body;
        public int bodySize;
        public IntPtr attach;
        public int attachSize;
    }

    /// <summary>
    /// Three ints and no pointers: 12 bytes on any platform.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelCopyLineInfo
    {
        public int nStartRow;
        public int nEndRow;
        public int nCell;
    };

    /// <summary>
    /// Two pointer/size pairs followed by three ints: 36 bytes in a 64-bit process and 28 in a
    /// 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelOpenInfo
    {
        public IntPtr filePath;
        public int filePathSize;
        public IntPtr sheetName;
        public int sheetNameSize;
        /// <summary>
        /// These three flags are ints rather than bool, so the struct stays blittable and each flag
        /// takes exactly 4 bytes.
        /// </summary>
        public int visible;
        public int displayAlert;
        public int normalView;
    };
}
