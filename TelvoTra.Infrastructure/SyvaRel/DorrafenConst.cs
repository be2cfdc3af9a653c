/*
 * Numeric codes for control kinds, engine callback commands, text input modes, length units,
 * message-box buttons, text options, image fitting and global-variable initial types, plus one
 * resource-kind constant. Each enum fixes its underlying type and gives every member an explicit
 * value, and several leave gaps, so the numbers themselves are the contract. Renumbering a member
 * changes what any stored or exchanged value of it means.
 */
namespace SyvaRel
{
    /// <summary>
    /// Stored as a short, with values grouped in separate ranges: 1–8, 11–15, 21–23 and 51–52.
    /// Casting an unlisted number such as 9 or 30 yields an unnamed value rather than UNKNOWN, so
    /// code reading these numbers cannot rely on falling back to 0.
    /// </summary>
    public enum CONTROL_TYPE : short
    {
        UNKNOWN = 0,
        BUTTON = 1,
        LABEL = 2,
        GRID = 3,
        TEXT = 4,
        CHECK = 5,
        RADIO = 6,
        SLIDER = 7,
        COMBO = 8,
        CALENDAR_MONTH = 11,
        CALENDAR_WEEK = 12,
        CALENDAR_DAY = 13,
        CALENDAR_WEEK2 = 14,
        CALENDAR_RESERVE = 15,
        SUBFORM = 21,
        SHAPE = 22,
        ICON = 23,
        WEBVIEW = 51,
        DRAWVIEW = 52
    }

    /// <summary>
    /// Int-based command codes run from 1 to 77 without gaps; a new command takes 78 so that every
    /// existing code keeps its meaning.
    /// </summary>
    public enum UNIDEV_CALLBACK_APICOM : int
    {
        INVALIDATE = 1,
        CHANGE_FORM = 2,
        UPDATE_WEBVIEW = 3,
        UPDATE_DRAWVIEW = 4,
        SHOW_NOTIFICATION = 5,
        SHORT_MESSAGE = 6,
        SHOW_MESSAGE_DIALOG = 7,
        SHOW_PROGRESS_DIALOG = 8,
        HIDE_PROGRESS_DIALOG = 9,
        SHOW_INPUT = 10,
        SHOW_PICKER = 11,
        SHOW_DATE_PICKER = 12,
        CHANGE_FORM_SIZE = 13,
        GET_LOGIC_NAME = 14,
        GET_RESOURCE_STRING = 15,
        EXECUTE_SCRIPT = 16,
        CALL_APPLICATION = 17,
        SHOW_WEB_BROWSER_DIALOG = 18,
        SHOW_INN_BROWSER_DIALOG = 19,
        CREATE_NEW_MAIL = 20,
        GET_RADIOWAVE = 21,
        SHOW_CAMERA = 22,
        START_GPS = 23,
        STOP_GPS = 24,
        GET_LATITUDE = 25,
        GET_LONGITUDE = 26,
        DECODE_QRCODE = 27,
        SHOW_IMAGE_PICKER = 28,
        READ_IMAGE = 29,
        GET_PREFERENCE = 30,
        SET_PREFERENCE = 31,
        DELETE_PREFERENCE = 32,
        START_TIMER = 33,
        STOP_TIMER = 34,
        TIMER_COUNT = 35,
        SHOW_ABOUT_LIBRARIES = 36,
        ASYNC_EXEC = 37,
        EXIT_PROJECT = 38,
        ABORT_PROJECT = 39,
        DO_EVENTS = 40,
        CONNECT_CLIENT = 41,
        DISCONNECT_CLIENT = 42,
        SOUND_PLAY = 43,
        MOVIE_PLAY = 44,
        BLE_START = 45,
        BLE_DEVICE_INFO = 46,
        BLE_IBEACON_READ = 47,
        BLE_EDDYSTONE_READ = 48,
        BLE_SERVICE_READ = 49,
        BLE_SERVICE_WRITE = 50,
        BLE_STOP = 51,
        IBEACON_START = 52,
        IBEACON_STOP = 53,
        PDF_VIEW = 54,
        PRINT = 55,
        GET_SPECIAL_DIRECTORY = 56,
        EXCEL_OPEN = 57,
        EXCEL_CLOSE = 58,
        EXCEL_SAVE = 59,
        EXCEL_READ_LINE = 60,
        EXCEL_WRITE_IMAGE = 61,
        EXCEL_WRITE_TEXT = 62,
        EXCEL_COPY_LINE = 63,
        EXCEL_PASTE_LINE = 64,
        EXCEL_COPY_RANGE = 65,
        EXCEL_PASTE_RANGE = 66,
        EXCEL_SET_LINE_STYLE = 67,
        EXCEL_REAPLCE_LINE = 68,
        OPEN_FOLDER_DIALOG = 69,
        OPEN_FILE_DIALOG = 70,
        CALL_APPLICATION_WAIT = 71,
        GET_ENGINE_VERSION_NAME = 72,
        GET_ERROR_MESSAGE = 73,
        GLOBAL_FREE = 74,
        COMPORT_OPEN = 75,
        COMPORT_CLOSE = 76,
        COMPORT_SEND = 77
    }

    /// <summary>
    /// Byte-sized; 4 to 10 are unused, separating the modes 0–3 from the date and time modes 11–13.
    /// </summary>
    public enum TEXT_INPUT_TYPE : byte
    {
        DEFAULT = 0,
        SINGLE_BYTE = 1,
        NUMBER = 2,
        KATAKANA = 3,
        DATETIME = 11,
        DATE = 12,
        TIME = 13
    }

    /// <summary>
    /// Byte-sized, with values running 0 to 6 without gaps.
    /// </summary>
    public enum MAX_LENGTH_UNIT : byte
    {
        CHAR = 0,
        UTF8 = 1,
        UTF16 = 2,
        UTF32 = 3,
        SJIS = 4,
        JIS = 5,
        EUC = 6
    }

    /// <summary>
    /// Value 2 is skipped, so OK_CANCEL is 1 and YES_NO_CANCEL is 3; conversions to or from numbers
    /// must not assume a contiguous range.
    /// </summary>
    public enum MSGBOX_BUTTON_TYPE : byte
    {
        OK = 0,
        OK_CANCEL = 1,
        YES_NO_CANCEL = 3,
        YES_NO = 4
    }

    public enum TEXT_SUFFIX_OPTION : byte
    {
        DEFAULT = 0,
        KEEP_FOCUS = 1
    }

    /// <summary>
    /// Byte-sized, values 0 to 3, with NONE as the default.
    /// </summary>
    public enum UNIFIT : byte
    {
        NONE = 0,
        ASPECT_FIT = 1,
        ASPECT_FILL = 2,
        FILL = 3
    }

    /// <summary>
    /// The type of a global variable's initial value.
    /// </summary>
    public enum UNBOXING_TYPE : long
    {
        STRING = 0,
        NUMBER = 1,
        DATE = 2
    }

    /// <summary>
    /// Resource kinds as ResourceInfo stores them; RESOURCE is a picture held inline, with no file
    /// in the resource folder.
    /// </summary>
    public static class DESIGNER_JID
    {
        public const int RESOURCE = 0;
    }
}
