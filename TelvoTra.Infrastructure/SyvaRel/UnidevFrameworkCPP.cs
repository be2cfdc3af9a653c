using Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;


namespace SyvaRel
{
    /// <summary>
    /// Every Pack = 1 struct here has no padding between fields, so IntPtr fields can sit at
    /// unaligned offsets. The native declaration must use the same one-byte packing or every field
    /// after the first will be misread.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevMessageInfo
    {
        /// <summary>
        /// Strings are passed as a pointer plus a separate size field. The two must be set
        /// together, because the native side sees only the pointer.
        /// </summary>
        public IntPtr message;
        public int messageSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevMessageDialogInfo
    {
        /// <summary>
        /// As in every struct here, each IntPtr is immediately followed by its size field.
        /// Reordering or inserting fields changes the native offsets.
        /// </summary>
        public IntPtr title;
        public int titleSize;
        public IntPtr message;
        public int messageSize;
        /// <summary>
        /// MSGBOX_BUTTON_TYPE is marshaled with its underlying enum type, so changing that
        /// underlying type changes the struct size.
        /// </summary>
        public MSGBOX_BUTTON_TYPE buttonType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevNotificationInfo
    {
        public IntPtr message;
        public int messageSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowProgressDialogInfo
    {
        public IntPtr message;
        public int messageSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevGetVersionInfo
    {
        /// <summary>
        /// A single index is passed to select which version value is returned.
        /// </summary>
        public int index;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevGetErrorMessageInfo
    {
        public int errorCode;
        /// <summary>
        /// Carries an error code in and a message buffer pointer with its size.
        /// </summary>
        public IntPtr szMessage;
        public int messageSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevGetResourceStringInfo
    {
        public int resId;
        /// <summary>
        /// Carries a resource id in and a text pointer with its size.
        /// </summary>
        public IntPtr szText;
        public int textSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevGetLogicNameInfo
    {
        /// <summary>
        /// componentId is unsigned, unlike the signed ids in the other structs.
        /// </summary>
        public uint componentId;
        public IntPtr szName;
        public int nameSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowInputInfo
    {
        // Id of user interface 
        public long uniId;
        // Title text address 
        public IntPtr title;
        // Title text size 
        public int titleSize;
        // Default input text 
        public IntPtr input;
        // Input text size 
        public int inputSize;
        // Input text type(TEXT_INPUT_TYPE) 
        public TEXT_INPUT_TYPE inputType;
        // Maximum number of characters that can be entered 
        public int maxLength;
        // Maximum length unit(MAX_LENGTH_UNIT) 
        public MAX_LENGTH_UNIT maxLengthUnit;
        // Use multi-line(If 1, it supports multiline) 
        public int multiLine;
        // Mask password(If 1, it is masked) 
        public int password;
        // Use a popup to input(If 1, support popup) 
        public int popup;
        // Suffix text 
        public IntPtr suffix;
        // Suffix text size 
        public int suffixSize;
        // Suffix option(TEXT_SUFFIX_OPTION) 
        public TEXT_SUFFIX_OPTION suffixOption;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowDatePickerInfo
    {
        // Id of user interface 
        public long uniId;
        // Title text address 
        public IntPtr title;
        // Title text size 
        public int titleSize;
        // Year to be displayed 
        public int year;
        // Month to be displayed 
        public int month;
        // Day to be displayed 
        public int day;
        // Hour to be displayed 
        public int hour;
        // Minute to be displayed 
        public int minute;
        // Second to be displayed 
        public int second;
        // Input text type(TEXT_INPUT_TYPE) 
        public TEXT_INPUT_TYPE inputType;
        // Whether to show the clear button 
        public int clearVisible;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowPickerInfo
    {
        // Id of user interface 
        public long uniId;
        // Title text address 
        public IntPtr title;
        // Title text size 
        public int titleSize;
        // List text address 
        public IntPtr listText;
        // List text size 
        public int listTextSize;
        // Default selected index 
        public int index;
        // Blank line(Insert a blank line at the first) 
        public int blank;
        // Whether to show the cancel button 
        public int cancelVisible;
        // If set to 0, only OK and CANCEL events occur. (PickerCanceled event and PickerPicked event do not occur.) 
        public int cancelable;
        // Whether to show the clear button 
        public int clearVisible;
    }

    /// <summary>
    /// Contains only ints, so its size is 16 bytes under any packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowCameraInfo
    {
        // Target image width (Before resizing) 
        public int width;
        // Target image height (Before resizing) 
        public int height;
        // Image quality(0~100) 
        public int quality;
        // Picture file format(PNG, jpg ... etc) 
        public int format;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevReadImageInfo
    {
        // Path where the image file to be read is stored 
        public IntPtr path;
        // Path string size where the image file to be read is stored 
        public int pathSize;
        // Image width 
        public int width;
        // Image height 
        public int height;
        // Image quality(0~100) 
        public int quality;
        // Picture file format(PNG, jpg ... etc) 
        public int format;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevShowWebViewInfo
    {
        // WebView title 
        public IntPtr title;
        // WebView title size 
        public int titleSize;
        // WebView URL address 
        public IntPtr uri;
        // WebView URL size 
        public int uriSize;
        // WebView composite url address
        public IntPtr compUri;
        // WebView composite URL size
        public int compUriSize;
        // WebView type(0 = Normal, 1 = Login with ClosableX, 2 = AutoRedirect, 3 = Login with No ClosableX) 
        public int nType;
    }

    /// <summary>
    /// The text pointer comes after the two int coordinates; at one-byte packing it lands at offset
    /// 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelWriteTextInfo
    {
        // Target row to write 
        public int nRow;
        // Target column to write 
        public int nCol;
        // Saving text 
        public IntPtr text;
        // Text size 
        public int textSize;
    }

    /// <summary>
    /// fileNamePattern is a second pointer-plus-size pair that follows the file path pair.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelWriteImageInfo
    {
        // Target row to write 
        public int nRow;
        // Target column to write 
        public int nCol;
        // Image file path to be saved 
        public IntPtr filePath;
        // Path string size to be saved 
        public int filePathSize;
        // Image file name pattern(If {0000} or {CD} or {CDER} is included then the pattern is replaced by row/col) 
        public IntPtr fileNamePattern;
        // Pattern string size to be saved 
        public int fileNamePatternSize;
    }

    /// <summary>
    /// normalView is an int flag and is not marshaled as a bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelSaveInfo
    {
        // Saving file path string 
        public IntPtr name;
        // String size to save 
        public int nameSize;
        // Whether to show after saving(0 = file save, 1 = file save and show) 
        public int normalView;
    }

    /// <summary>
    /// orientation is a plain int code and is not an enum.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevPrintInfo
    {
        // 파일( HTML, or PDF ) 경로 
        public IntPtr path;
        // 파일( HTML, or PDF ) 경로 문자열 크기 
        public int pathSize;
        // 인쇄 페이지 방향 ( 0 = 방향 자동 회전,1 = 세로 모드,2 = 가로 모드 ) 
        public int orientation;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevOpenFileDialogInfo
    {
        // Dialog title text 
        public IntPtr title;
        // Dialog title text size 
        public int titleSize;
        // Selected file(last) path string 
        public IntPtr path;
        // Text size of last selected file path 
        public int pathSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevOpenFolderDialogInfo
    {
        // Dialog title text 
        public IntPtr title;
        // Dialog title text size 
        public int titleSize;
        // Selected folder(last) path string 
        public IntPtr path;
        // Text size of last selected folder path 
        public int pathSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevSpecialDirectoryInfo
    {
        // Special directory option 
        public int option;
        // Special directory path 
        public IntPtr szPath;
        // Special directory path size 
        public int pathSize;
    }

    /// <summary>
    /// The interval is a long, 8 bytes, while the delay in inactive is only an int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevTimerInfo
    {
        // 배치 파일명( 확장자를 제외한 순수파일명만 입력) 
        public IntPtr execName;
        // 문자열 크기 
        public int execNameSize;
        // 배치실행간격(밀리세컨드 단위) 
        public long interval;
        // 배치실행 지연( 지연시간 미만 시간차는 실행하지 않는다) 
        public int inactive;
    }

    /// <summary>
    /// Wraps a single pointer so that a global memory block can be named in a call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevGlobalFreeInfo
    {
        // 할당되어 있는 글로벌 메모리의 포인터 
        public IntPtr p;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevPreferenceInfo
    {
        // Key string 
        public IntPtr key;
        // Key string size 
        public int keySize;
        // Value string 
        public IntPtr value;
        // Value string size 
        public int valueSize;
    }

    /// <summary>
    /// The mode comment lists 9 as Status, while the comment on result says status is mode 2. Code
    /// reading result must use whichever value the native side actually checks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevSoundInfo
    {
        // Sound playback mode(0 = Play, 1 = Stop, 3 = Pause, 7 = Resume, 9 = Status) 
        public int mode;
        // Sound name 
        public IntPtr szName;
        // Sound size of the name 
        public int nNameSize;
        // Sound URI 
        public IntPtr szUri;
        // Sound size of URI 
        public int nUriSize;
        // Playback target(0 = Content, 1 = Background task) 
        public int target;
        // Playback volume(0 ~ 100) 
        public int volume;
        // Whether to repeat(0 = Plays once, 1 = Plays repeatedly) 
        public int isLoop;
        // 함수 처리 결과(mode가 2(status)인 경우, 1=playing, 0=finished or not exist, -1=not loaded) 
        public int result;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExecuteScriptInfo
    {
        /// <summary>
        /// The script text is passed as a pointer plus size, with no other options.
        /// </summary>
        public IntPtr script;
        public int scriptSize;
    }
    #region Drawing
    /// <summary>
    /// Members after the first take consecutive values, so inserting a member in the middle
    /// renumbers every member that follows it.
    /// </summary>
    public enum UniFileType
    {
        DORRAFEN_PROJECT = 0, // (0) 유니피니티 프로젝트 
        FORM_DESIGNER,         // (1) 폼 디자이너 
        DATA_SCHEMER,          // (2) 데이터 스키마 
        LOGIC_BUILDER,         // (3) 로직 빌더 
    }

    /// <summary>
    /// Has no StructLayout attribute, so it uses the default sequential layout with natural
    /// alignment rather than Pack = 1. Padding therefore appears after the byte flags and before
    /// jsonEnv, and forceUpdate is a two-byte UTF-16 char unless marshaled otherwise.
    /// </summary>
    public struct UniDrawViewInfo
    {
        // Id of user interface 
        public long uniId;
        // URI of loading drawing JSON file 
        public IntPtr uri;
        // URI size 
        public int uriSize;
        // Start position x 
        public int left;
        // Start position y 
        public int top;
        // View's width 
        public int width;
        // View's height 
        public int height;
        // Whether to remove(0: Add new drawing view, 1: Remove drawing view) 
        public byte remove;
        // Whether to show(0: Invisible, 1: Visible) 
        public byte visible;
        // Whether to enable(0: Disable, 1: Enable) 
        public byte enabled;
        // Environment information in JSON file 
        public IntPtr jsonEnv;
        // Number of characters in JSON environment information 
        public int jsonEnvSize;
        // Whether to update page forcibly 
        public char forceUpdate;
    }
    #endregion

    #region UniWebView
    /// <summary>
    /// Also lacks Pack = 1, so the five byte flags are followed by padding before the 8-byte
    /// gps_timeout. Native code must use the same default alignment to read that field at the right
    /// offset.
    /// </summary>
    public struct UniWebViewInfo
    {
        // Id of user interface 
        public long uniId;
        // URI of loading web page 
        public IntPtr uri;
        // URI size 
        public int uriSize;
        // Start position x 
        public int left;
        // Start position y 
        public int top;
        // View's width 
        public int width;
        // View's height 
        public int height;
        // Whether to remove(0: Add web view, 1: Remove web view) 
        public byte remove;
        // Whether to show(0: Invisible, 1: Visible) 
        public byte visible;
        // Whether to enable(0: Disable, 1: Enable) 
        public byte enabled;
        // Whether to zoom 
        public byte zoomable;
        // Whether to link to an external browser 
        public byte LinkExternalBrowser;
        // GPS timeout is a milliseconds since the program started. (UniDevGetGpsInfo.gps_timeout과 동일하게 설정)
        public long gps_timeout;
    }
    #endregion

    #region UniWebView

    /// <summary>
    /// Uses default layout; with a single long field its size is 8 bytes under either packing.
    /// </summary>
    public struct UniDevGetGpsInfo
    {
        public long gps_timeout;
    }
    #endregion

    /// <summary>
    /// A single row index is passed by value; no pointers are involved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelReadLineInfo
    {
        public int nRow;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelPasteLineInfo
    {
        /// <summary>
        /// nStartRow and nEndRow give a row range, and nCell is passed alongside them.
        /// </summary>
        public int nStartRow;
        public int nEndRow;
        public int nCell;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelReplaceLineInfo
    {
        /// <summary>
        /// Both keyword and replace follow the pointer-plus-size rule; nContinue and nDelete are
        /// plain int flags.
        /// </summary>
        public IntPtr keyword;
        public int keywordSize;
        public IntPtr replace;
        public int replaceSize;
        public int nContinue;
        public int nDelete;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UniDevExcelSetLineStyleInfo
    {
        /// <summary>
        /// A single row index is passed by value.
        /// </summary>
        public int nRow;
    }
}
