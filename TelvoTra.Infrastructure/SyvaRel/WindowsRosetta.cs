/*
 * Wraps the exports of the native bridge library for a WPF host. NativeMethod declares the raw
 * Cdecl imports. For most exports, a private static CsCpp* method runs the call through
 * NativeCall, which turns an AccessViolationException raised in native code into
 * UnmanagedCodeException. A public method converts .NET strings to encoded byte arrays and reads
 * results back: strings travel as UTF-8 bytes, except several file paths sent as Shift_JIS, and
 * native output arrives as an int status (often discarded), an out value preset to zero or false,
 * or a pointer plus length copied with Marshal.Copy. Two static fields keep registered callback
 * delegates reachable while native code holds their function pointers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SyvaRel
{
    /// <summary>
    /// Every member is static, so this class holds process-wide state: sCallback and sDebugCallback
    /// are shared by all callers, and a second SetCallback replaces the first delegate for the
    /// whole process.
    /// </summary>
    public class WindowsRosetta
    {
        // 巨大な.uapファイルを読み込むための最大サイズ
        public static int BIG_UAP_BUFF_SIZE = 67108864;
        #region 共通处理
        /// <summary>
        /// Every DllImport here names this file; P/Invoke binds lazily, so a missing or unloadable
        /// library shows up as DllNotFoundException at the first native call, not when the class
        /// loads.
        /// </summary>
        protected const string DLL_NAME = "CsCppBridge.dll";

		// 実行モード
		public enum UNIMODE : byte
		{
		    UNKNOWN = 0,

		    DESIGN = 1,     //!< デザイナー実行

		    VIEWER = 2,     //!< ビュアー実行

		    RUNTIME = 11,   //!< 本番実行

		    RUNTIME_DEBUG = 12, //!< デバッグ実行
	    };

        /// <summary>
        /// Holds only extern declarations; each uses Cdecl and returns an int status, and each
        /// byte[] argument is passed as a pointer to its first element (null as a null pointer)
        /// with no length unless a separate size argument is declared.
        /// </summary>
        protected class NativeMethod
        {
            /// <summary>
            /// DORRAFEN C++ ライブラリ(CsCppBridge.dll)から
            /// 使用するC++関数を宣言
            /// </summary>
            #region 1. 公開メソッド
            //=============================================
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppFree(IntPtr pTarget);

            /// <summary>
            /// appType is a plain int; Create passes 2 here and osVersion as UTF-8 text.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppCreate(byte[] path, byte[] osVersion, int appType);

            /// <summary>
            /// Takes no arguments; Destroy drops the managed callback only after this call returns.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDestroy();

            /// <summary>
            /// The delegate is turned into a native function pointer that stays valid only while
            /// the delegate object is reachable, which is why SetCallback stores it in sCallback
            /// before registering.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetCallback(UniCallbackDelegate callBackDelegate);

            /// <summary>
            /// The bool parameter has no MarshalAs, so it uses the default 4-byte Win32 BOOL form;
            /// the default values false and 0 apply only to C# callers and are filled in at compile
            /// time.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetMode(UNIMODE mode, bool isOutputDebugLog = false, int maxStackCount = 0);

            /// <summary>
            /// Takes five buffers in fixed order: sqlite path, object path, icon path, folder,
            /// project name; SetRootDirectory derives all five from one path.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetRootDirectory(byte[] sqlitePath, byte[] objectPath, byte[] iconPath, byte[] dirPath,
                byte[] projName);

            /// <summary>
            /// Same reachability rule as CsCppSetCallback; sDebugCallback keeps this delegate
            /// alive.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetDebugCallback(DebugCallback callback);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppCloseDatabase();

            /// <summary>
            /// pixelArray is a raw address passed as given; nothing in this class pins, copies or
            /// frees that memory, so the caller owns it.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRebind(IntPtr pixelArray, int width, int height, double density);

            /// <summary>
            /// interval is a 64-bit value passed unchanged from Draw.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDraw(long interval);

            /// <summary>
            /// The managed wrapper fills the token slot with its deviceId argument.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRestMemberAuth(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] token);

            /// <summary>
            /// The extra bool uses default 4-byte BOOL marshaling, like the other bool arguments
            /// here.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRestMemberAuthNoIEProxy(byte[] customerCd, int activateType, byte[] userId, byte[] password,
                byte[] token, bool IEProxy);

            /// <summary>
            /// Adds an explicit proxy host buffer and port to the member authentication arguments.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRestMemberAuthProxy(byte[] customerCd, int activateType, byte[] userId, byte[] password,
                byte[] token, byte[] proxyHostName, int proxyPort);

            /// <summary>
            /// Returns an address and a byte count through out parameters; RestFileList copies that
            /// many bytes and parses them.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRestFileList(byte[] customerCd, int activateType, byte[] userId, byte[] password, out IntPtr p,
                out int length);

            /// <summary>
            /// fileName is sent as UTF-8 and filePath as Shift_JIS by RestFileData.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppRestFileData(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] fileName,
                byte[] filePath);

            /// <summary>
            /// pairingCode arrives as UTF-8 bytes; port and loopBack pass through unchanged.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvStartClient(byte[] pairingCode, int port, bool loopBack);

            /// <summary>
            /// Receive step with no arguments; the int it returns is handed straight back by
            /// DevEnvRecv.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvRecv();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvStop();

            /// <summary>
            /// DevEnvGet and DevEnvGetObj return these statuses unchanged to their callers.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvGet();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvGetObj();

            /// <summary>
            /// Pointer and length pair that DevEnvGetName copies into a managed array and decodes
            /// as UTF-8.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppDevEnvGetName(out IntPtr pResult, out int iResultLength);

            /// <summary>
            /// Date and time go as six separate ints, with no range check on the managed side.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetControlDateTime(long llId, int year, int month, int day, int hour, int minute, int second);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 配置リソース(ComboBox)の選択済みインデックスを変更
            public static extern int CsCppSetComboIndex(long llId, int lIndex);
        
        /// <summary>
        /// The byte count travels next to the array; SetLogicResultImage passes data.Length, or 0
        /// for null.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「Imageを返却する」として、戻り値Imageを設定する
            public static extern int CsCppSetLogicResultImage(byte[] data, int dataSize);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「Int64を返却する」として、戻り値Int64を設定する
            public static extern int CsCppSetLogicResultInt64(long value);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // アプリを一時停止する
            public static extern int CsCppPauseLogic();

            #endregion

            #region システム関連
            //=============================================

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppFormRotate(byte orientation);

            // ポインタダウンイベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppPointerDown(int x, int y, long time);

            // ポインタアップイベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppPointerUp(int x, int y, long time);

            /// <summary>
            /// formId is written by native code; GetNowForm returns it and ignores the status.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 表示中のフォームIdを取得
            public static extern int CsCppGetNowForm(out long formId);

            /// <summary>
            /// Same credential arguments as the proxy authentication call, without the token
            /// buffer.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // パイナリのロード
            public static extern int CsCppBinaryLoad(byte[] customerCd, int activateType, byte[] userId, byte[] password,
                 byte[] proxyHostName, int proxyPort);

            // ポインタ移動イベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppPointerMove(int x, int y, long time);

            // ロングタッチイベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppPointerLongPress(int x, int y, long time);

            // ピンチイベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppPointerScale(int x, int y, double scale, long time);

            // ホイールスクロールイベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppWheelScroll(int x, int y, double delta, long time);

            // キー押下イベント発火指示
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppKeyPress(Key keyCode, bool isAltPressed, bool isCtrlPressed, bool isShiftPressed, bool isWinPressed);

            // ダウンロードしたHostName.uaaファイルから作成されたバイナリ形式 .uap
            // @param data [in]          uapバイナリデータ
            // @param dataLength [in]    uapバイナリデータのサイズ
            // @param ppProperty [out]   UAPに含まれるApp.Propertyのプロパティ
            // @param propLength [out]   UAPに含まれるApp.Propertyのプロパティのサイズ
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppGetProjNameFromBinary(byte[] data, int dataLength, out IntPtr ppProperty, out int propLength);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // パイナリを閉じる
            public static extern int CsCppBinaryUnLoad();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「double型の値を返却する」として、戻り値double型の値を設定する
            public static extern int CsCppSetLogicResultDouble(double value);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「BLOB型の値を返却する」として、戻り値BLOB型の値を設定する
            // (data内にBLOBのバイナリがdataSize分格納されている必要があります。)
            public static extern int CsCppSetLogicResultBlob(byte[] data, int dataSize);

            /// <summary>
            /// execName is a UTF-8 buffer; TimerExec calls this import directly inside NativeCall,
            /// with no private wrapper.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 定期実行を開始します。
            // @param execName [in]  実行ロジック名
            public static extern int CsCppTimerExec(byte[] execName);

            /// <summary>
            /// TimerStop uses the same encoding and returns this status to its caller.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 定期実行を停止します
            // @param execName [in]  実行ロジック名
            public static extern int CsCppTimerStop(byte[] execName);

            /// <summary>
            /// AsyncExec follows the same pattern as TimerExec and returns this status.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // キャンセル処理付き非同期ロジック実行を開始します。
            // @param execName [in] 実行ロジック名
            public static extern int CsCppAsyncExec(byte[] execName);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // システムテーブル作成
            public static extern int CsCppCreateSystemTable();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // アプリを再開する
            public static extern int CsCppResumeLogic();

            /// <summary>
            /// Pointer and byte count that GetCurrentProject copies and decodes as UTF-8.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // カレントプロジェクトを取得
            public static extern int CsCppGetCurrentProject(out IntPtr pJsonProject, out int length);
            #endregion

            #region コントロール関連
            //=============================================
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppGetControlText(long llId, out IntPtr pResult, out int iResultLength);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppSetControlText(long llId, byte[] value);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「Textを返却する」として、戻り値Textを設定する
            public static extern int CsCppSetLogicResult(byte[] value);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 配置リソース(Picture)の入れ替え
            // 画像リソースIDは「PICTURE：22」といった上15桁は0でそれ以外、下15桁はに分かれて定義されている。
            // ※ただし、下に含まれる数値はResourceId型ではなく、循環可能な2^5の冪乗の数値が使われる。
            public static extern int CsCppSetControlInt64(long llId, long llvalue);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ロジックの戻り値で「Text(日付)を返却する」として、戻り値Textを設定する
            public static extern int CsCppSetLogicResultDateTime(int year, int month, int day, int hour, int minute, int second);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // アプリアップデートバイナリの読み込む
            public static extern int CsCppImportDorrafenApplication(byte[] value, long llSize);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // アプリアップデートバイナリの読み込む
            public static extern int CsCppImportBigDorrafenApplication(byte[] value, long llSize, byte[] mode);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // アプリアップデートバイナリの読み込みの後処理
            public static extern int CsCppImportBigDorrafenApplicationPostExecute(long llSize);

            /// <summary>
            /// The out bool uses 4-byte BOOL marshaling; the managed wrapper starts it at false.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 指定したIDのリソースが存在するか
            // @param llId       [in]  リソースID
            // @param result     [out] 存在するかしないか
            // @return 常に成功
            public static extern int CsCppResourceExists(long llId, out bool result);

            /// <summary>
            /// dvalue is declared as long here, and SetControlDouble passes a long through
            /// unchanged.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 配置リソース(Numeric, Numeric-mini, Slider)の値を変更
            public static extern int CsCppSetControlDouble(long llId, long dvalue);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 配置リソース(Grid Container)のAdapterに値を設定
            public static extern int CsCppSetControlBlob(long llId, byte[] Value, int lSize);

            /// <summary>
            /// [In] [Out] makes the marshaler copy native writes back into the managed array;
            /// EncodeXid supplies a 21-byte buffer.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 12byteのByte[]から文字列にエンコード
            public static extern int CsCppEncodeXid(byte[] id, [In] [Out] byte[] s);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 文字列から12byteのByte[]にデコード
            public static extern int CsCppDecodeXid(byte[] s, [In] [Out] byte[] id);

            /// <summary>
            /// info is a class, so it is passed by reference, and [In] [Out] copies the fields
            /// native code writes back into the managed object.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ヘッダ情報を取得
            // @param buff [in[ ヘッダ情報を取得するバイナリバッファー
            // @return ヘッダ情報
            public static extern int CsCppGetAppHeader(byte[] buff, [In] [Out] AppHeaderInfo info);

            /// <summary>
            /// The long result is written by native code; CheckAppVersion returns it and ignores
            /// the int status.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // インポートアプリとインポートされたアプリのバージョンを比較する
            // 上位は同じ時0、インポートアプリが新しいバージョンだったら1、インポートアプリが古いバージョンだったら-1
            // #return 上位2bit(1:Imageファイル、2:WindowsAppアプリ、 3:その他) 下位1bit:(0:同じバージョン、1インポートアプリケーションが新しい)
            public static extern int CsCppCheckAppVersion(byte[] importingBuff, byte[] importedFileName, out long result);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // メニューバーを表示する
            public static extern int CsCppGetWindowsMenuBarInfo(out bool result);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // スナップタブ・２画面表示を利用する
            public static extern int CsCppGetAcceptsTabInfo(out bool result);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // ログを開く
            public static extern int CsCppOpenLog(byte[] path);

            // フォームのコントロールの続きの文章
            // @return 続きステータス 0:続かない 1:開始 2:途中 3:最後
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppGetPrevNextControlTextInfo(long uniId, [In] [Out] PrevNextControlTextInfo info);

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 画面の向きを固定する
            public static extern int CsCppFixedScreenDirection();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // 画面の向きを解除する
            public static extern int CsCppReleaseScreenDirection();

            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // フォーカスを設定する
            public static extern int CsCppSetFocus(long llId);

            /// <summary>
            /// Same in/out class marshaling as CsCppGetAppHeader; the ControlInfo field order must
            /// match the native layout.
            /// </summary>
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            // コントロールの属性情報を取得
            public static extern int CsCppGetControlInfo(long uniId, [In] [Out] ControlInfo info);

            #endregion

            #region COM
            //=============================================
            [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
            public static extern int CsCppComPortRecv(byte[] name, byte[] data, int dataSize);
            #endregion
        }
        #endregion

        /// <summary>
        /// Declared on the outer class, not in NativeMethod; ScriptLogicExec calls it without going
        /// through NativeCall, so an access violation here is not converted.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
        // ロジックの実行
        // @param methodId  実行するメソッド Id
        // #param parameters Parameter
        // #param separator Separator
        private static extern int CsCppScriptLogicExec(long methodId, byte[] pstrParameters, byte[] pstrSeparator);

        /// <summary>
        /// Thrown only by NativeCall; the base constructor runs without arguments, so Message is
        /// the default text and InnerException is null.
        /// </summary>
        public class UnmanagedCodeException : Exception
        {
            /// <summary>
            /// The only link to the caught AccessViolationException; its stack trace and message
            /// are read from here.
            /// </summary>
            public Exception original { get; private set; }
            public UnmanagedCodeException(Exception ex)
            {
                original = ex;
            }
        }

        //=============================================
        // C#側から「呼び出し」られるC++関数
        //=============================================
        /// <summary>
        /// CsCppBridge.dllから呼び出されるメソッドの型を定義したデリゲート型を定義
        /// </summary>
        /// <param name="command">Dorrafen C++から呼ばれたコマンド</param>
        /// <param name="pInfo">コマンドの関連情報</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void UniCallbackDelegate(UNIDEV_CALLBACK_APICOM command, IntPtr pInfo);

        /// <summary>
        /// Receives a pointer and a byte count rather than a string, so a handler decodes the bytes
        /// itself, for example by copying len bytes with Marshal.Copy.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DebugCallback(IntPtr line, int len);

        /// <summary>
        /// Private wrapper layer; every CsCpp* method of this shape only adds the NativeCall
        /// exception conversion.
        /// </summary>
        protected static int CsCppCreate(byte[] path, byte[] osVersion, int appType)
        {
            return NativeCall(() => { return NativeMethod.CsCppCreate(path, osVersion, appType); });
        }
        /// <summary>
        /// 指定したパスを使ってDorrafen runtimeの環境を構築する
        /// このメソッドでは、設定するメンバは一時ファイル置き場と
        /// log.txtのパスだけです。
        /// </summary>
        /// <param name="logFilePath"></param>
        /// <returns></returns>
        public static int Create(string logFilePath)
        {
            // The log path is Shift_JIS, so characters outside that code page are replaced during
            // encoding; on .NET Core and later this encoding needs CodePagesEncodingProvider
            // registered, or GetEncoding throws.
            byte[] bytesPath = Encoding.GetEncoding("Shift_JIS").GetBytes(logFilePath);
            // The OS version text is sent as UTF-8, unlike the path above.
            byte[] bytesOSVersion = Encoding.UTF8.GetBytes(Environment.OSVersion.ToString());
            //AppType(アプリ属性) : 2(Windowsアプリ)
            return CsCppCreate(bytesPath, bytesOSVersion, 2);
        }
        private static int CsCppDestroy()
        {
            return NativeCall(() => { return NativeMethod.CsCppDestroy(); });
        }
        /// <summary>
        /// Returns the native status; the managed callback is dropped even when that status reports
        /// failure.
        /// </summary>
        public static int Destroy()
        {
            // コールバックを入れておくと、С#のガベージコレクタに回収されてしまうので、
            // ランタイムを破棄する際にコールバックもnullを入れて解除する
            int result = CsCppDestroy();
            // Cleared only after the native destroy has returned, so the delegate stays reachable
            // for the whole time native code may still call it.
            sCallback = null;

            return result;
        }
        private static int CsCppSetCallback(UniCallbackDelegate callback)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetCallback(callback); });
        }
     
        /// <summary>
        /// Holds the delegate registered with native code; without it, a caller that kept no
        /// reference would let the garbage collector reclaim the delegate while native code still
        /// held its function pointer.
        /// </summary>
        private static UniCallbackDelegate sCallback;
        /// <summary>
        /// Dorrafen C++ 側から実行可能なC#側の関数ポインタを、
        /// Dorrafen APIにセットします。
        /// </summary>
        /// <param name="callback">コールバック</param>
        public static int SetCallback(UniCallbackDelegate callback)
        {
            // Stored before registering, so the delegate is already rooted if native code calls
            // back during CsCppSetCallback.
            sCallback = callback;
            return CsCppSetCallback(callback);
        }
        private static int CsCppSetMode(UNIMODE mode, bool isOutputDebugLog = false, int maxStackCount = 0)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetMode(mode, isOutputDebugLog, maxStackCount); });
        }
        /// <summary>
        /// モードを設定
        /// </summary>
        /// <param name="mode">モード</param>
        public static int SetMode(UNIMODE mode, bool isOutputDebugLog = false, int maxStackCount = 0)
        {
            // Passes all three values through; the defaults false and 0 match the import's
            // defaults.
            return CsCppSetMode(mode, isOutputDebugLog, maxStackCount);
        }

        private static int CsCppSetRootDirectory(byte[] sqlitePath, byte[] objectPath, byte[] iconPath, byte[] dirPath, byte[] projName)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetRootDirectory(sqlitePath, objectPath, iconPath, dirPath, projName); });
        }
        /// <summary>
        /// For "work\demo.prj" the five buffers are "work\demo.sqlite", "work\demo.uap",
        /// "work\demo.png", "work" and "demo"; a null path makes ChangeExtension return null, and
        /// GetBytes then throws ArgumentNullException.
        /// </summary>
        public static int SetRootDirectory(string path)
        {
            //sqlite、uap、iconのファイルパスの拡張子をかえる
            byte[] byteSqlitePath = Encoding.UTF8.GetBytes(Path.ChangeExtension(path, ".sqlite"));
            // The uap, icon and folder paths use Shift_JIS while the sqlite path above uses UTF-8,
            // so non-ASCII names give different bytes in the two encodings.
            byte[] bytesObjectPath = Encoding.GetEncoding("Shift_JIS").GetBytes(Path.ChangeExtension(path, ".uap"));
            byte[] bytesIconPath = Encoding.GetEncoding("Shift_JIS").GetBytes(Path.ChangeExtension(path, ".png"));
            // フォルダ名, ファイル名を分解して渡す
            byte[] bytesDirPath = Encoding.GetEncoding("Shift_JIS").GetBytes(Path.GetDirectoryName(path));
            // GetEncoding("UTF-8") gives the same bytes as Encoding.UTF8 here, because GetBytes
            // emits no byte order mark.
            byte[] bytesProjName = Encoding.GetEncoding("UTF-8").GetBytes(Path.GetFileNameWithoutExtension(path));

            return CsCppSetRootDirectory(byteSqlitePath, bytesObjectPath, bytesIconPath, bytesDirPath, bytesProjName);
        }
        private static int CsCppCloseDatabase()
        {
            return NativeCall(() => { return NativeMethod.CsCppCloseDatabase(); });
        }
        /// <summary>
        /// Returns nothing, so a failure status from native code is not visible to callers.
        /// </summary>
        public static void CloseDatabase()
        {
            CsCppCloseDatabase();
        }
        private static int CsCppRebind(IntPtr pixelArray, int width, int height, double density)
        {
            return NativeCall(() => { return NativeMethod.CsCppRebind(pixelArray, width, height, density); });
        }
        /// <summary>
        /// UI※のRawPixelを初期化する
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public static int Rebind(IntPtr p, int width, int height, double density = 1)
        {
            // density defaults to 1; width, height and the pixel address pass through unchanged.
            return CsCppRebind(p, width, height, density);
        }
        private static int CsCppDraw(long interval)
        {
            return NativeCall(() => { return NativeMethod.CsCppDraw(interval); });
        }
        /// <summary>
        /// Dorrafenランタイム内でフレームシーケンスを一定間隔で実行
        /// </summary>
        /// <param name="interval">実行間隔</param>
        public static int Draw(long interval)
        {
            // Returns the native status for each frame step.
            return CsCppDraw(interval);
        }
        private static int CsCppRestMemberAuth(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] deviceId)
        {
            return NativeCall(() => { return NativeMethod.CsCppRestMemberAuth(customerCd, activateType, userId, password, deviceId); });
        }
        /// <summary>
        /// Restメンバー認証
        /// </summary>
        /// <param name="customerCd">お客様コード</param>
        /// <param name="activateType">有効/無効/期限</param>
        /// <param name="userId">ユーザーのid</param>
        /// <param name="password">ユーザーのパスワード</param>
        /// <param name="deviceId">デバイスのid</param>
        public static int RestMemberAuth(string customerCd, int activateType, string userId, string password, string deviceId)
        {
            // Each string is encoded only when non-null, so a null argument reaches native code as
            // a null pointer while "" becomes a zero-length array.
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }
            byte[] byteDeviceId = null;
            if (deviceId != null)
            {
                byteDeviceId = Encoding.UTF8.GetBytes(deviceId);
            }
            // The encoded deviceId fills the import's token slot.
            return CsCppRestMemberAuth(byteCustomerCd, activateType, byteUserId, bytePassword, byteDeviceId);
        }
        private static int CsCppRestMemberAuthNoIEProxy(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] deviceId, bool isIEProxy)
        {
            return NativeCall(() => { return NativeMethod.CsCppRestMemberAuthNoIEProxy(customerCd, activateType, userId, password, deviceId, isIEProxy); });
        }
        /// <summary>
        /// Restメンバー認証
        /// IEのプロキシ設定使用有無を指定できる
        /// </summary>
        /// <param name="customerCd">お客様コード</param>
        /// <param name="activateType">有効/無効/期限</param>
        /// <param name="userId">ユーザーのid</param>
        /// <param name="password">ユーザーのパスワード</param>
        /// <param name="deviceId">デバイスのid</param>
        /// <param name="isIEProxy">IEプロキシを指定するか</param>
        public static int RestMemberAuthNoIEProxy(string customerCd, int activateType, string userId, string password, string deviceId, bool isIEProxy)
        {
            // Same null-to-null-pointer rule as RestMemberAuth for all four strings.
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }
            byte[] byteDeviceId = null;
            if (deviceId != null)
            {
                byteDeviceId = Encoding.UTF8.GetBytes(deviceId);
            }
            // isIEProxy passes through unchanged as a 4-byte BOOL.
            return CsCppRestMemberAuthNoIEProxy(byteCustomerCd, activateType, byteUserId, bytePassword, byteDeviceId, isIEProxy);
        }
        private static int CsCppRestMemberAuthProxy(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] deviceId,
            byte[] proxyHostName, int proxyPort)
        {
            return NativeCall(() => { return NativeMethod.CsCppRestMemberAuthProxy(customerCd, activateType, userId, password, deviceId, proxyHostName, proxyPort); });
        }
        /// <summary>
        /// Restメンバー認証
        /// アドレスとポート番号でプロキシのご指定方式を包含する
        /// </summary>
        /// <param name="customerCd">お客様コード</param>
        /// <param name="activateType">有効/無効/期限</param>
        /// <param name="userId">ユーザーのid</param>
        /// <param name="password">ユーザーのパスワード</param>
        /// <param name="deviceId">デバイスのid</param>
        /// <param name="proxyHostName">プロキシサーバアドレス</param>
        /// <param name="proxyPort">プロキシサーバポート</param>
        public static int RestMemberAuthProxy(string customerCd, int activateType, string userId, string password, string deviceId,
            string proxyHostName, int proxyPort)
        {
            // Five strings follow the null rule, the proxy host included; proxyPort passes through
            // unchanged.
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }
            byte[] byteDeviceId = null;
            if (deviceId != null)
            {
                byteDeviceId = Encoding.UTF8.GetBytes(deviceId);
            }
            byte[] byteProxyHost = null;
            if (proxyHostName != null)
            {
                byteProxyHost = Encoding.UTF8.GetBytes(proxyHostName);
            }
            return CsCppRestMemberAuthProxy(byteCustomerCd, activateType, byteUserId, bytePassword, byteDeviceId, byteProxyHost, proxyPort);
        }
        private static int CsCppRestFileList(byte[] customerCd, int activateType, byte[] userId, byte[] password, out IntPtr p, out int length)
        {
            // Locals stand in for the out parameters because C# does not let a lambda capture ref
            // or out parameters; their values are copied out after NativeCall returns.
            IntPtr _p = IntPtr.Zero;
            int _length = 0;
            int result = NativeCall(() => { return NativeMethod.CsCppRestFileList(customerCd, activateType, userId, password, out _p, out _length); });
            p = _p;
            length = _length;
            return result;
        }
        /// <summary>
        /// 配信できるファイルのリストを
        /// name:lastWriteTime1312\nvol.2:2011-10-01 20:00:00.0000000\n
        /// のような形式で受け取るC++API
        /// </summary>
        /// <param name="customerCd"></param>
        /// <param name="activateType"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static Dictionary<string, string> RestFileList(string customerCd, int activateType, string userId, string password)
        {
            // Returned even when native code reports nothing, so callers get an empty dictionary
            // rather than null.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }

            IntPtr p = IntPtr.Zero;
            int length = 0;
            // The status is ignored; only length decides whether anything is parsed.
            CsCppRestFileList(byteCustomerCd, activateType, byteUserId, bytePassword, out p, out length);
            // A length of 0 or less skips parsing and returns the empty dictionary.
            if (length > 0)
            {
                byte[] uBuffer = new byte[length];
                Marshal.Copy(p, uBuffer, 0, length);
                // For the bytes "a.uap\tx\nb.uap\ty\n", the split on '\n' gives "a.uap\tx",
                // "b.uap\ty" and an empty last entry.
                foreach (string s in Encoding.UTF8.GetString(uBuffer).Split('\n'))
                {
                    string[] sArray = s.Split('\t');
                    // Only entries with exactly one tab are kept: the empty last entry, or a line
                    // with two tabs, is skipped, and a trailing '\r' from "\r\n" endings stays in
                    // the value.
                    if (sArray.Length == 2)
                    {
                        // Dictionary.Add throws ArgumentException if the same name appears twice
                        // in the list.
                        dic.Add(sArray[0], sArray[1]);
                    }
                }
            }
            return dic;
        }
        private static int CsCppRestFileData(byte[] customerCd, int activateType, byte[] userId, byte[] password, byte[] fileName, byte[] filePath)
        {
            return NativeCall(() => { return NativeMethod.CsCppRestFileData(customerCd, activateType, userId, password, fileName, filePath); });
        }
        /// <summary>
        /// 指定したファイルをPC-Goで作成した場所に保存します
        /// </summary>
        /// <param name="customerCd"></param>
        /// <param name="activateType"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="fileName"></param>
        /// <param name="filePath"></param>
        public static int RestFileData(string customerCd, int activateType, string userId, string password, string fileName, string filePath)
        {
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }
            // fileName and filePath are not checked for null, unlike the credentials, so a null
            // either one throws ArgumentNullException here.
            byte[] byteFileName = Encoding.UTF8.GetBytes(fileName);
            byte[] byteFilePath = Encoding.GetEncoding("Shift_JIS").GetBytes(filePath);
            return CsCppRestFileData(byteCustomerCd, activateType, byteUserId, bytePassword, byteFileName, byteFilePath);
        }
        private static int CsCppDevEnvStartClient(byte[] pairingCode, int port, bool loopBack)
        {
            return NativeCall(() => { return NativeMethod.CsCppDevEnvStartClient(pairingCode, port, loopBack); });
        }
        /// <summary>
        /// データーサーバー開始
        /// @param pairingCode [in] ペアリングコード
        /// @param port [in]    ポートナンバー default値    9090
        /// @param loopBack [in]   ループバック有効 default値       true
        /// </summary>
        public static int DevEnvStartClient(string pairingCode, int port, bool loopBack)
        {
            // A null pairingCode throws ArgumentNullException before any native call.
            return CsCppDevEnvStartClient(Encoding.UTF8.GetBytes(pairingCode), port, loopBack);
        }
        private static int CsCppDevEnvRecv()
        {
            return NativeCall(() => { return NativeMethod.CsCppDevEnvRecv(); });
        }
        /// <summary>
        /// データーを受信
        /// </summary>
        public static int DevEnvRecv()
        {
            return CsCppDevEnvRecv();
        }
        private static int CsCppDevEnvStop()
        {
            return NativeCall(() => { return NativeMethod.CsCppDevEnvStop(); });
        }
        /// <summary>
        /// サーバー終了
        /// </summary>
        public static int DevEnvStop()
        {
            return CsCppDevEnvStop();
        }
        private static int CsCppDevEnvGet()
        {
            return NativeCall(() => { return NativeMethod.CsCppDevEnvGet(); });
        }
        /// <summary>
        /// 入力状態を取得します
        /// </summary>
        public static int DevEnvGet()
        {
            return CsCppDevEnvGet();
        }
        private static int CsCppDevEnvGetObj()
        {
            return NativeCall(() => { return NativeMethod.CsCppDevEnvGetObj(); });
        }
        /// <summary>
        /// 入力しているオブジェクトIDを取得
        /// </summary>
        public static int DevEnvGetObj()
        {
            return CsCppDevEnvGetObj();
        }
        private static int CsCppDevEnvGetName(out IntPtr pResult, out int iResultLength)
        {
            // Locals are used for the same lambda capture rule as in CsCppRestFileList.
            IntPtr ptr = IntPtr.Zero;
            int iLen = 0;
            int result = NativeCall(() => { return NativeMethod.CsCppDevEnvGetName(out ptr, out iLen); });
            pResult = ptr;
            iResultLength = iLen;
            return result;
        }
        /// <summary>
        /// アプリ起動時に渡されたURLの要求ペイロードを取得
        /// </summary>
        public static string DevEnvGetName()
        {
            // Stays null when native code reports zero or negative length, so callers must tell
            // null apart from "".
            string data = null;
            CsCppDevEnvGetName(out IntPtr pResult, out int iResultLength);
            if (iResultLength > 0)
            {
                //文字列用のマスページを確保
                byte[] uBuffer = new byte[iResultLength];
                //文字列用のマスページから文字列を取得
                Marshal.Copy(pResult, uBuffer, 0, iResultLength);
                // Decodes exactly iResultLength bytes; a zero byte inside that range ends up as a
                // '\0' character in the string.
                data = Encoding.UTF8.GetString(uBuffer);
            }
            return data;
        }

        private static int CsCppFormRotate(byte orientation)
        {
            return NativeCall(() => { return NativeMethod.CsCppFormRotate(orientation); });
        }
        /// <summary>
        /// 画面が回転した時に実行する
        /// </summary>
        public static void OnFormRotate()
        {
            // The orientation argument is always 0 from this entry point.
            CsCppFormRotate(0);
        }
        private static int CsCppPointerDown(int x, int y, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppPointerDown(x, y, time); });
        }
        /// <summary>
        /// スライドタッチ開始時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="time">時間</param>
        public static void OnPointerDown(int x, int y, long time)
        {
            // The status is dropped; pointer events give the caller no failure signal.
            CsCppPointerDown(x, y, time);
        }
        private static int CsCppPointerUp(int x, int y, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppPointerUp(x, y, time); });
        }
        /// <summary>
        /// スライドタッチ終了時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="time">時間</param>
        public static void OnPointerUp(int x, int y, long time)
        {
            // Coordinates and time are passed unchanged; no scaling by density happens here.
            CsCppPointerUp(x, y, time);
        }
        private static int CsCppPointerMove(int x, int y, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppPointerMove(x, y, time); });
        }
        /// <summary>
        /// スライドタッチ移動時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="time">時間</param>
        public static void OnPointerMove(int x, int y, long time)
        {
            CsCppPointerMove(x, y, time);
        }
        private static int CsCppPointerLongPress(int x, int y, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppPointerLongPress(x, y, time); });
        }
        /// <summary>
        /// ロングタッチ開始時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="time">時間</param>
        public static void OnPointerLongPress(int x, int y, long time)
        {
            CsCppPointerLongPress(x, y, time);
        }
        private static int CsCppPointerScale(int x, int y, double scale, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppPointerScale(x, y, scale, time); });
        }
        /// <summary>
        /// ピンチ開始時、移動時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="scale">拡大率</param>
        /// <param name="time">時間</param>
        public static void OnPointerScale(int x, int y, double scale, long time)
        {
            // scale is passed as a double, unchanged.
            CsCppPointerScale(x, y, scale, time);
        }
        private static int CsCppWheelScroll(int x, int y, double delta, long time)
        {
            return NativeCall(() => { return NativeMethod.CsCppWheelScroll(x, y, delta, time); });
        }
        /// <summary>
        /// スクロールイベント発生時に実行する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="delta">量</param>
        /// <param name="time">時間</param>
        public static void OnWheelScroll(int x, int y, double delta, long time)
        {
            // delta is passed unchanged as a double.
            CsCppWheelScroll(x, y, delta, time);
        }
        private static int CsCppKeyPress(Key keyCode, bool isAltPressed, bool isCtrlPressed, bool isShiftPressed, bool isWinPressed)
        {
            return NativeCall(() => { return NativeMethod.CsCppKeyPress(keyCode, isAltPressed, isCtrlPressed, isShiftPressed, isWinPressed); });
        }
        /// <summary>
        /// キーが押された時に実行する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="modifiers">修飾キー</param>
        public static void OnKeyPress(Key key, ModifierKeys modifiers)
        {
            // Each flag tests one bit of the WPF ModifierKeys value: Control | Shift gives ctrl
            // and shift true, alt and win false.
            bool isAltPressed = ((modifiers & ModifierKeys.Alt) != 0);
            bool isCtrlPressed = ((modifiers & ModifierKeys.Control) != 0);
            bool isShiftPressed = ((modifiers & ModifierKeys.Shift) != 0);
            bool isWinPressed = ((modifiers & ModifierKeys.Windows) != 0);
            // key crosses as the int value of the WPF Key enum, so native code sees WPF key
            // numbers, not Win32 virtual-key codes.
            CsCppKeyPress(key, isAltPressed, isCtrlPressed, isShiftPressed, isWinPressed);
        }
  
        private static int CsCppGetProjNameFromBinary(byte[] data, int dataLength, out IntPtr ppProperty, out int propLength)
        {
            // Locals are used because the out parameters cannot be captured by the lambda.
            IntPtr _property = IntPtr.Zero;
            int _propLength = 0;
            int result = NativeCall(() => { return NativeMethod.CsCppGetProjNameFromBinary(data, dataLength, out _property, out _propLength); });
            ppProperty = _property;
            propLength = _propLength;
            return result;
        }
        /// <summary>
        /// ダウンロードしたHostName.uaaファイルから作成されたバイナリ形式 .uap
        ///から「プロジェクト名」を取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetProjNameFromBinary(byte[] data)
        {
            byte[] uBuffer = null;
            // A null data array throws NullReferenceException at data.Length before native code
            // runs; the status is ignored.
            CsCppGetProjNameFromBinary(data, data.Length, out IntPtr pis, out int iLength);
            // Returns null, not an empty array, when native code reports no bytes.
            if (iLength > 0)
            {
                uBuffer = new byte[iLength];
                Marshal.Copy(pis, uBuffer, 0, iLength);
            }
            return uBuffer;
        }
        private static int CsCppGetNowForm(out long formId)
        {
            long result = 0;
            // The native call's int status is returned, and the form id comes back only through
            // formId.
            int bytes = NativeCall(() => { return NativeMethod.CsCppGetNowForm(out result); });
            formId = result;
            return bytes;
        }
        /// <summary>
        /// 表示しているFormのIdを取得
        /// </summary>
        public static long GetNowForm()
        {
            // formId is 0 if native code leaves the out value unwritten, because CsCppGetNowForm
            // starts it at 0.
            CsCppGetNowForm(out long formId);
            return formId;
        }
        private static int CsCppBinaryLoad(byte[] customerCd, int activateType, byte[] userId, byte[] password,
            byte[] proxyHostName, int proxyPort)
        {
            return NativeCall(() => { return NativeMethod.CsCppBinaryLoad(customerCd, activateType, userId, password, proxyHostName, proxyPort); });
        }
        /// <summary>
        /// 現在のプロジェクトをパイナリ化して、パイナリをロードする
        /// </summary>
        public static void BinaryLoad(string customerCd, int activateType, string userId, string password,
            string proxyHostName, int proxyPort)
        {
            // Same null handling as RestMemberAuthProxy; the int status is discarded because this
            // method returns void.
            byte[] byteCustomerCd = null;
            if (customerCd != null)
            {
                byteCustomerCd = Encoding.UTF8.GetBytes(customerCd);
            }
            byte[] byteUserId = null;
            if (userId != null)
            {
                byteUserId = Encoding.UTF8.GetBytes(userId);
            }
            byte[] bytePassword = null;
            if (password != null)
            {
                bytePassword = Encoding.UTF8.GetBytes(password);
            }
            byte[] byteHostName = null;
            if (proxyHostName != null)
            {
                byteHostName = Encoding.UTF8.GetBytes(proxyHostName);
            }
            CsCppBinaryLoad(byteCustomerCd, activateType, byteUserId, bytePassword, byteHostName, proxyPort);
        }
        private static int CsCppBinaryUnLoad()
        {
            return NativeCall(() => { return NativeMethod.CsCppBinaryUnLoad(); });
        }
        /// <summary>
        /// パイナリを閉じる
        /// </summary>
        public static void BinaryUnLoad()
        {
            // Status discarded; a failed unload is not visible to callers.
            CsCppBinaryUnLoad();
        }

        private static int CsCppCreateSystemTable()
        {
            return NativeCall(() => { return NativeMethod.CsCppCreateSystemTable(); });
        }
        /// <summary>
        /// システムテーブル作成
        /// <returns>成功時は0、失敗時は0以下</returns>
        /// </summary>
        public static int CreateSystemTable()
        {
            // Returns the status unchanged.
            return CsCppCreateSystemTable();
        }
        private static int CsCppGetCurrentProject(out IntPtr pJsonProject, out int length)
        {
            IntPtr ptr = IntPtr.Zero;
            int iLen = 0;
            int result = NativeCall(() => { return NativeMethod.CsCppGetCurrentProject(out ptr, out iLen); });
            pJsonProject = ptr;
            length = iLen;
            return result;
        }
        /// <summary>
        /// カレントプロジェクトを取得
        /// </summary>
        public static string GetCurrentProject()
        {
            string data = null;
            // The status is ignored; null comes back when native code reports no bytes.
            CsCppGetCurrentProject(out IntPtr pis, out int iLength);
            if (iLength > 0)
            {
                //文字列用のマスページを確保
                byte[] uBuffer = new byte[iLength];
                //文字列用のマスページから文字列を取得
                Marshal.Copy(pis, uBuffer, 0, iLength);
                //データバッファーをデータに渡す
                data = Encoding.UTF8.GetString(uBuffer);
            }
            return data;
        }
        private static int CsCppGetControlText(long llId, out IntPtr pResult, out int iResultLength)
        {
            // Locals stand in for the out parameters inside the lambda, as in the other
            // pointer-returning wrappers.
            IntPtr ptr = IntPtr.Zero;
            int iLen = 0;
            int result = NativeCall(() => { return NativeMethod.CsCppGetControlText(llId, out ptr, out iLen); });
            pResult = ptr;
            iResultLength = iLen;
            return result;
        }
        /// <summary>
        /// Controlに設定されているTextを取得
        /// </summary>
        /// <param name="uniId">コントロールのId</param>
        public static string GetControlText(long uniId)
        {
            string strData = null;

            // Status ignored; only the reported length decides whether text is read.
            CsCppGetControlText(uniId, out IntPtr pResult, out int iResultLength);
            if (iResultLength > 0)
            {
                //文字列用のマスページを確保
                byte[] receivedData = new byte[iResultLength + 1];
                //文字列用のマスページから文字列を取得
                Marshal.Copy(pResult, receivedData, 0, iResultLength);
                // The array is one byte longer than the text so this index exists: with
                // iResultLength 5 the array has 6 bytes and index 5 holds the zero.
                receivedData[iResultLength] = 0;

                // Must follow Marshal.Copy, because pResult is handed back to native code here; it
                // is released only in this branch, when the length is positive, and the free
                // status is ignored.
                NativeCall(() => { return NativeMethod.CsCppFree(pResult); });

                // Only the text is decoded, not the added zero byte.
                strData = Encoding.UTF8.GetString(receivedData, 0, iResultLength);
            }
            // null means native code reported no text, which callers must tell apart from "".
            return strData;
        }
        private static int CsCppSetControlText(long llId, byte[] value)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetControlText(llId, value); });
        }
        /// <summary>
        /// Controlに指定したTextを設定
        /// </summary>
        /// <param name="uniId">コントロールのId</param>
        /// <param name="value">値</param>
        public static void SetControlText(long uniId, string value)
        {
            //改行コードを変換値
            value = value.Replace("\r\n", "\n");
            // After the replace, "a\r\nb" becomes "a\nb"; a lone '\r' is kept, and a null value
            // throws NullReferenceException at Replace.
            byte[] byteValue = Encoding.UTF8.GetBytes(value);
            CsCppSetControlText(uniId, byteValue);
        }
        /// <summary>
        /// Controlに指定したTextを設定し(CutPasteSample Imageで使用)
        /// </summary>
        /// <param name="uniId">コントロールのId</param>
        /// <param name="value">値</param>
        public static void SetControlText(long uniId, byte[] value)
        {
            // Sends the bytes as given, with no newline conversion or re-encoding.
            CsCppSetControlText(uniId, value);
        }
        /// <summary>
        /// 値を返却
        /// </summary>
        /// <param name="llvalue">値を返却</param>
        /// <returns>成功時は0、失敗時は0以下</returns>
        private static int CsCppSetControlInt64(long llId, long llvalue)
        {
            // Passes the id and value unchanged; the public wrapper discards this status.
            return NativeCall(() => { return NativeMethod.CsCppSetControlInt64(llId, llvalue); });
        }
        /// <summary>
        /// 配置リソース(Picture)の入れ替え
        /// 画像リソースIDは「PICTURE：22」といった
        /// 上15桁は0でそれ以外、下15桁はに分かれて定義されている。
        /// ※ただし、下に含まれる数値はResourceId型ではなく、循環可能な2^5の冪乗の数値が使われる。
        /// </summary>
        /// <param name="uniId">イメージのID</param>
        /// <param name="value">値</param>
        public static void SetControlInt64(long uniId, long value)
        {
            // Status discarded; no feedback reaches the caller.
            CsCppSetControlInt64(uniId, value);
        }
        /// <summary>
        /// ロジックの戻り値としてInt64値を設定する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>成功時は0、失敗時は0以下</returns>
        private static int CsCppSetLogicResultInt64(long value)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResultInt64(value); });
        }
        /// <summary>
        /// ロジックの戻り値として指定したInt64値を設定する
        /// </summary>
        /// <param name="value">返却する値</param>
        public static void SetLogicResultInt64(long value)
        {
            // Status discarded.
            CsCppSetLogicResultInt64(value);
        }
        /// <summary>
        /// 値を返却
        /// </summary>
        /// <param name="dvalue">値を変更して返却</param>
        /// <returns>成功時は0、失敗時は0以下</returns>
        private static int CsCppSetControlDouble(long llId, long dvalue)
        {
            // Both arguments are longs and pass through unchanged.
            return NativeCall(() => { return NativeMethod.CsCppSetControlDouble(llId, dvalue); });
        }
        /// <summary>
        ///配置リソース(Numeric, Numeric-mini, Slider)の値を変更
        /// </summary>
        /// <param name="uniId">数値表示のId</param>
        /// <param name="value">値</param>
        public static void SetControlDouble(long uniId, long value)
        {
            // value is a long even though the method name says Double, and it is forwarded as is.
            CsCppSetControlDouble(uniId, value);
        }
        private static int CsCppSetControlBlob(long llId, byte[] Value, int lSize)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetControlBlob(llId, Value, lSize); });
        }
        /// <summary>
        /// 配置リソース(Grid Container)のAdapterに値を設定
        /// </summary>
        /// <param name="uniId">Grindコンテイナーのid</param>
        /// <param name="value">コントロールに通すデータ</param>
        public static void SetControlBlob(long uniId, byte[] value)
        {
            // A null array is sent as a null pointer with size 0; otherwise the size is the whole
            // array length.
            if (value != null)
            {
                CsCppSetControlBlob(uniId, value, value.Length);
            }
            else
            {
                CsCppSetControlBlob(uniId, null, 0);
            }
        }

        private static int CsCppSetControlDateTime(long llId, int year, int month, int day, int hour, int minute, int second)
        {
            // Components pass through without range checks; the native side receives whatever
            // month or day the caller supplies.
            return NativeCall(() => { return NativeMethod.CsCppSetControlDateTime(llId, year, month, day, hour, minute, second); });
        }
        /// <summary>
        /// データピッカー　設置サンプル
        /// 日時を設定
        /// </summary>
        /// <param name="llId">テキストのuniId</param>
        /// <param name="year">年</param>
        /// <param name="month">月(1~12)</param>
        /// <param name="day">日(1~31)</param>
        /// <param name="hour">時間(0~23)</param>
        /// <param name="minute">分(0~59)</param>
        /// <param name="second">秒(0~59)</param>
        public static void SetControlDateTime(long llId, int year, int month, int day, int hour, int minute, int second)
        {
            CsCppSetControlDateTime(llId, year, month, day, hour, minute, second);
        }
        private static int CsCppSetComboIndex(long llId, int lIndex)
        {
            // Index passes through unchanged; the status is dropped by SetComboIndex.
            return NativeCall(() => { return NativeMethod.CsCppSetComboIndex(llId, lIndex); });
        }
        /// <summary>
        /// 配置リソース(ComboBox)の選択済みインデックスを変更
        /// </summary>
        /// <param name="uniId">コンボボックスのId</param>
        /// <param name="index">値</param>
        public static void SetComboIndex(long uniId, int index)
        {
            CsCppSetComboIndex(uniId, index);
        }
       
        private static int CsCppPauseLogic()
        {
            return NativeCall(() => { return NativeMethod.CsCppPauseLogic(); });
        }
        /// <summary>
        /// アプリを一時停止する
        /// </summary>
        public static void PauseLogic()
        {
            // Status discarded; PauseLogic and ResumeLogic give no success signal.
            CsCppPauseLogic();
        }
        private static int CsCppResumeLogic()
        {
            return NativeCall(() => { return NativeMethod.CsCppResumeLogic(); });
        }
        /// <summary>
        /// アプリを再開する
        /// </summary>
        public static void ResumeLogic()
        {
            CsCppResumeLogic();
        }
        private static int CsCppSetLogicResult(byte[] value)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResult(value); });
        }
        /// <summary>
        /// ロジックの戻り値で「Textを返却する」として、戻り値Textを設定する
        /// </summary>
        public static void SetLogicResult(string value)
        {
            // A null value throws ArgumentNullException from GetBytes before the native call.
            CsCppSetLogicResult(Encoding.UTF8.GetBytes(value));
        }
        private static int CsCppSetLogicResultDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResultDateTime(year, month, day, hour, minute, second); });
        }
        /// <summary>
        /// ロジックの戻り値で「Text(日付)を返却する」として、戻り値Textを設定する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="day">日</param>
        /// <param name="hour">時</param>
        /// <param name="minute">分</param>
        /// <param name="second">秒</param>
        public static void SetLogicResultDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            // Six ints pass through unchanged.
            CsCppSetLogicResultDateTime(year, month, day, hour, minute, second);
        }
        private static int CsCppSetLogicResultImage(byte[] data, int dataSize)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResultImage(data, dataSize); });
        }
        /// <summary>
        /// ロジックの戻り値で「Imageを返却する」として、戻り値Imageを設定する
        /// </summary>
        public static void SetLogicResultImage(byte[] data)
        {
            // Null is sent as a null pointer with size 0, the same rule as SetControlBlob.
            if (data != null)
            {
                CsCppSetLogicResultImage(data, data.Length);
            }
            else
            {
                CsCppSetLogicResultImage(null, 0);
            }

        }
        
        private static int CsCppSetLogicResultDouble(double value)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResultDouble(value); });
        }
        /// <summary>
        /// ロジックの戻り値で「double型の値を返却する」として、戻り値double型の値を設定する
        /// </summary>
        public static void SetLogicResultDouble(double value)
        {
            // Status discarded.
            CsCppSetLogicResultDouble(value);
        }
        private static int CsCppSetLogicResultBlob(byte[] data, int dataSize)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetLogicResultBlob(data, dataSize); });
        }
        /// <summary>
        /// ロジックの戻り値で「BLOB型の値を返却する」として、戻り値BLOB型の値を設定する
        /// @param data [in] BLOBデータ本体
        /// </summary>
        public static void SetLogicResultBlob(byte[] data)
        {
            // Null becomes a null pointer with size 0, so the size always matches the array
            // passed.
            if (data != null)
            {
                CsCppSetLogicResultBlob(data, data.Length);
            }
            else
            {
                CsCppSetLogicResultBlob(null, 0);
            }
        }
        /// <summary>
        /// 「定期実行」ロジックの起動
        /// 起動すると、成功時は0。失敗は0以下
        /// </summary>
        /// <param name="execName">実行ロジック名</param>
        public static int TimerExec(string execName)
        {
            // Calls the import directly inside NativeCall; a null execName throws
            // ArgumentNullException from GetBytes.
            byte[] bytes = Encoding.UTF8.GetBytes(execName);
            return NativeCall(() => { return NativeMethod.CsCppTimerExec(bytes); });
            
        }
        /// <summary>
        /// 「定期実行」ロジックの停止
        /// 成功時は0。失敗は0以下
        /// </summary>
        /// <param name="execName">実行ロジック名</param>
        public static int TimerStop(string execName)
        {
            // Same encoding and direct call as TimerExec.
            byte[] bytes = Encoding.UTF8.GetBytes(execName);
            return NativeCall(() => { return NativeMethod.CsCppTimerStop(bytes); });
            
        }
        /// <summary>
        /// 「非同期実行」ロジックの起動
        /// 起動すると、成功時は0。失敗は0以下
        /// </summary>
        /// <param name="execName">実行ロジック名</param>
        public static int AsyncExec(string execName)
        {
            // Same pattern; the native status is returned unchanged.
            byte[] bytes = Encoding.UTF8.GetBytes(execName);
            return NativeCall(() => { return NativeMethod.CsCppAsyncExec(bytes); });
        }
        /// <summary>
        /// 12byteのByte[]から文字列にエンコード
        /// </summary>
        /// <param name="id"></param>
        public static string EncodeXid(byte[] id)
        {
            // Output buffer of 21 bytes that native code fills through the [In] [Out] marshaling;
            // the status is ignored.
            byte[] encoded = new byte[21];
            NativeCall(() => { return NativeMethod.CsCppEncodeXid(id, encoded); });
            // Zero bytes at the end are trimmed, so 20 ASCII bytes followed by one zero byte yield
            // a 20-character string.
            return Encoding.UTF8.GetString(encoded).TrimEnd('\0');
        }
        /// <summary>
        /// 文字列から12byteのByte[]にデコード
        /// </summary>
        /// <param name="s"></param>
        public static byte[] DecodeXid(string s)
        {
            // A null s throws ArgumentNullException here.
            byte[] encoded = Encoding.UTF8.GetBytes(s);
            // Fixed at 12 bytes; if native code writes nothing, the caller gets 12 zero bytes.
            byte[] decoded = new byte[12];
            NativeCall(() => { return NativeMethod.CsCppDecodeXid(encoded, decoded); });
            return decoded;
        }
        /// <summary>
        /// Pack = 1 removes padding, so the fields take 8+8+8+4+12+8+16 = 64 bytes, the size
        /// GetAppHeader(string) reads; reordering or retyping any field shifts every later offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class AppHeaderInfo
        {
            /// <summary>
            /// Takes the first 8 bytes of the header; the properties below add nothing to the
            /// layout, only fields do.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            private byte[] _signature = null;
            public string signature
            {
                get
                {
                    // Before native code fills the object the array is null, so the property
                    // returns "" instead of throwing.
                    if (_signature == null) return "";
                    // Trailing zero bytes are trimmed, so a 3-byte value padded with 5 zeros gives
                    // a 3-character string.
                    return Encoding.UTF8.GetString(_signature).TrimEnd('\0');
                }
            }

            /// <summary>
            /// Four 2-byte shorts at offsets 8 to 15.
            /// </summary>
            public short compilerVersionMajor;
            public short compilerVersionMinor;
            public short compilerVersionBuild;
            public short compilerVersionRevision;

            /// <summary>
            /// Four 2-byte shorts at offsets 16 to 23.
            /// </summary>
            public short appVersionMajor;
            public short appVersionMinor;
            public short appVersionBuild;
            public short appVersionRevision;

            /// <summary>
            /// Single bytes at offsets 24 and 25; encKey and platformType follow at 26 and 27.
            /// </summary>
            public byte encryptionType;
            public byte compressedType;

            public byte encKey;

            public byte platformType;

            /// <summary>
            /// 12 bytes at offsets 28 to 39, the size EncodeXid expects.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            private byte[] _userId = null;
            public string userId {
                get
                {
                    if (_userId == null)
                        return "";
                    // Each read calls native code through EncodeXid, so this getter can throw
                    // UnmanagedCodeException.
                    return EncodeXid(_userId);
                }
            }

            /// <summary>
            /// 8 bytes at offsets 40 to 47, kept only to hold the layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            private byte[] reserve = null;

            /// <summary>
            /// resSize is at offset 48 and fileSize at 56, ending the 64-byte header.
            /// </summary>
            public long resSize;
            public long fileSize;
        }
        public static AppHeaderInfo GetAppHeader()
        {
            AppHeaderInfo info = new AppHeaderInfo();
            // Passes no buffer, only the object to fill; the status is ignored, so a failure
            // leaves default field values.
            NativeCall(() => {return NativeMethod.CsCppGetAppHeader(null, info); });
            return info;
        }
        public static AppHeaderInfo GetAppHeader(byte[] buff)
        {
            AppHeaderInfo info = new AppHeaderInfo();
            // Fills from buff; if native code writes nothing, the fields keep their defaults
            // (zeros and null arrays).
            NativeCall(() => { return NativeMethod.CsCppGetAppHeader(buff, info); });
            return info;
        }
        /// <summary>
        /// UAPのファイルを読み込んで、ヘッダ情報を取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>ヘッダ情報</returns>
        public static AppHeaderInfo GetAppHeader(string fileName)
        {
            // Stays null when the file is missing, shorter than 64 bytes, or an IOException
            // occurs.
            AppHeaderInfo info = null;
            byte[] name = Encoding.UTF8.GetBytes(fileName);
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // 64 matches the packed size of AppHeaderInfo.
                    byte[] buff = new byte[64];
                    // A file shorter than 64 bytes gets no header, and null is returned.
                    if (fs.Length >= buff.Length)
                    {
                        // Reads from the start of the file; the count Read returns is not checked.
                        fs.Read(buff, 0, buff.Length);
                        info = GetAppHeader(buff);
                    }
                    fs.Close();
                }
            }
            catch (FileNotFoundException) { }
            catch (IOException) { }
            // Only FileNotFoundException and IOException are caught here, so
            // UnauthorizedAccessException, a null or invalid file name, and native exceptions
            // still propagate.
            return info;
        }

        private static int CsCppCheckAppVersion(byte[] importingBuff, byte[] importedFileName, out long result)
        {
            long value = 0;
            // value starts at 0, so a call that writes nothing yields 0.
            int status = NativeCall(() => { return NativeMethod.CsCppCheckAppVersion(importingBuff, importedFileName, out value); });
            result = value;
            return status;
        }
        /// <summary>
        /// インポートアプリとインポートされたアプリのバージョンを比較する
        /// 上位は同じ時0、インポートアプリが新しいバージョンだったら1、インポートアプリが古いバージョンだったら-1
        /// #return 上位2bit(1:Imageファイル、2:WindowsAppアプリ、 3:その他) 下位1bit:(0:同じバージョン、1インポートアプリケーションが新しい)
        /// </summary>
        public static long CheckAppVersion(byte[] importingBuff, string importedFileName)
        {
            //ファイル名はシフトJISのため
            byte[] encodedName = Encoding.GetEncoding("Shift_JIS").GetBytes(importedFileName);
            // The status is ignored; the result is the native out value.
            CsCppCheckAppVersion(importingBuff, encodedName, out long result);
            // Returns 0 when the native side leaves the out value unwritten.
            return result;
        }
       
        private static int CsCppGetWindowsMenuBarInfo(out bool result)
        {
            bool value = false;
            // value starts false, so a call that writes nothing reports false.
            // GetAcceptsTabInfo and ResourceExists follow the same rule.
            int status = NativeCall(() => { return NativeMethod.CsCppGetWindowsMenuBarInfo(out value); });
            result = value;
            return status;
        }
        /// <summary>
        /// メニューバーを表示する
        /// </summary>
        public static bool GetWindowsMenuBarInfo()
        {
            // The status is discarded, so false may mean either "no" or "not reported".
            CsCppGetWindowsMenuBarInfo(out bool result);

            return result;
        }
        private static int CsCppGetAcceptsTabInfo(out bool result)
        {
            bool value = false;
            // Same false default as the menu bar query.
            int status = NativeCall(() => { return NativeMethod.CsCppGetAcceptsTabInfo(out value); });
            result = value;
            return status;
        }
        /// <summary>
        /// スナップタブ・２画面表示を利用する
        /// </summary>
        public static bool GetAcceptsTabInfo()
        {
            // Status discarded; only the bool is returned.
            CsCppGetAcceptsTabInfo(out bool result);

            return result;
        }
        
        private static int CsCppImportDorrafenApplication(byte[] value, long llSize)
        {
            // llSize passes as given and is not compared with value.Length here.
            return NativeCall(() => { return NativeMethod.CsCppImportDorrafenApplication(value, llSize); });
        }
        /// <summary>アプリアップデートバイナリの読み込む</summary>
        public static void ImportDorrafenApplication(byte[] value, long llSize)
        {
            // Status discarded.
            CsCppImportDorrafenApplication(value, llSize);
        }
        private static int CsCppImportBigDorrafenApplication(byte[] value, long llSize, byte[] mode)
        {
            return NativeCall(() => { return NativeMethod.CsCppImportBigDorrafenApplication(value, llSize, mode); });
        }
        /// <summary>アプリアップデートバイナリの読み込む</summary>
        public static void ImportBigDorrafenApplication(byte[] value, long llSize, byte[] mode)
        {
            // The mode buffer passes as given; a null array goes as a null pointer.
            CsCppImportBigDorrafenApplication(value, llSize, mode);
        }

        /// <summary>
        /// The attribute lets the catch below see corrupted-state exceptions such as
        /// AccessViolationException on runtimes that honor it; any other exception type passes
        /// through unchanged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected static ResultType NativeCall<ResultType>(Func<ResultType> func)
        {
            try
            {
                // Both the result and any managed exception from func come straight back to the
                // caller.
                return func();
            }
            catch (AccessViolationException e)
            {
                // The access violation is wrapped, not rethrown, so callers catch
                // UnmanagedCodeException and read the first exception from original.
                throw new UnmanagedCodeException(e);
            }
        }

        protected static void NativeCall(Action func)
        {
            // Adapts an Action to the generic overload by returning a dummy 0; lambdas that return
            // an int, like the wrappers here, bind to the generic overload instead.
            NativeCall(() => { func(); return 0; });
        }

        private static int CsCppImportBigDorrafenApplicationPostExecute(long llSize)
        {
            return NativeCall(() => { return NativeMethod.CsCppImportBigDorrafenApplicationPostExecute(llSize); });
        }
        /// <summary>アプリアップデートバイナリの読み込みの後処理</summary>
        public static int ImportBigDorrafenApplicationPostExecute(long llSize)
        {
            // Unlike the two import calls above, this one returns the status to the caller.
            return CsCppImportBigDorrafenApplicationPostExecute(llSize);
        }

        private static int CsCppResourceExists(long llId, out bool result)
        {
            // Starts false so an unwritten out value reads as "does not exist".
            bool value = false;
            int status = NativeCall(() => { return NativeMethod.CsCppResourceExists(llId , out value); });
            result = value;
            return status;
        }
        /// <summary>
        /// 指定したIDのリソースが存在するか
        /// </summary>
        /// <param name="llId">リソースID</param>
        /// <returns>存在する時True</returns>
        public static bool ResourceExists(long llId)
        {
            // Status ignored; only the bool is returned.
            CsCppResourceExists(llId, out bool result);
			return result;
        }

        private static int CsCppOpenLog(byte[]path)
        {
            return NativeCall(() => { return NativeMethod.CsCppOpenLog(path); });
        }
        public static int OpenLog(string logFilePath)
        {
            // The log path is Shift_JIS, like the path in Create.
            return CsCppOpenLog(Encoding.GetEncoding("Shift_JIS").GetBytes(logFilePath));
        }

        // C++側のメモリ解放を抑止（callbackを解放するとC#側が落ちるため、抑止）
        private static DebugCallback sDebugCallback;
       
        private static int CsCppSetDebugCallback(DebugCallback callback)
        {
            return NativeCall(() => { return NativeMethod.CsCppSetDebugCallback(callback); });
        }
        public static int SetDebugCallback(DebugCallback callback)
        {
           // Assigns the field first and then registers, so the delegate is rooted before native
           // code gets the pointer; a later call replaces the held delegate.
           return CsCppSetDebugCallback(sDebugCallback = callback);
        }


        private static int CsCppSetFocus(long llId)
        {
            // Passes the id unchanged.
            return NativeCall(() => { return NativeMethod.CsCppSetFocus(llId); });
        }
        /// <summary>
        /// フォーカスを設定する
        /// </summary>
        public static void SetFocus(long uniId)
        {
            // Status discarded.
            CsCppSetFocus(uniId);
        }
        private static int CsCppGetControlInfo(long uniId, [In, Out] ControlInfo info)
        {
            // info is filled in place; callers read the object they passed in.
            return NativeCall(() => { return NativeMethod.CsCppGetControlInfo(uniId, info); });
        }
        /// <summary>
        /// Default sequential layout, so field order and sizes must match the native structure;
        /// IntPtr is 4 or 8 bytes depending on process bitness, which moves the offsets of later
        /// fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ControlInfo
        {
            public long uniId;
            public int left;
            public int top;
            public int width;
            public int height;

            public short borderWidth;
            public short roundRadius;
            public short thickness;

            /// <summary>
            /// The private IntPtr and int fields below are still part of the marshaled layout and
            /// hold native addresses and byte counts for three strings.
            /// </summary>
            public byte fontIndex;
            IntPtr fontFile;
            int fontFileSize;
            IntPtr fontFamily;
            int fontFamilySize;
            IntPtr fontPS;
            int fontPSSize;

            public short fontSize;
            public byte fontStyle;
            public byte textAlign;

            public Int32 foregroundColor;
            public Int32 backgroundColor;
            public Int32 borderColor;

            /// <summary>
            /// A 4-byte int rather than bool; any nonzero value counts as true.
            /// </summary>
            int useSystemFont;

            /// <summary>
            /// Reads through the native address on each call, not when the object is marshaled, so
            /// the bytes are read only when a getter runs.
            /// </summary>
            private static string GetPointerStringUTF8(IntPtr pStr, int length)
            {
                // A negative length makes this allocation throw OverflowException.
                byte[] buffer = new byte[length];
                // With a zero pointer and a positive length nothing is copied, so the result is
                // that many '\0' characters, not "".
                if (pStr != IntPtr.Zero && length>0)
                {
                    Marshal.Copy(pStr, buffer, 0, length);
                }
                // For length 0 this returns "".
                return Encoding.UTF8.GetString(buffer);
            }

            // フォントファイルの絶対パス
            public string GetFontFile()
            {
                // Pairs the address with its byte count; the two fields must stay in step.
                return GetPointerStringUTF8(fontFile, fontFileSize);
            }
            // "游ゴシック Light"
            public string GetFontFamily()
            {
                return GetPointerStringUTF8(fontFamily, fontFamilySize);
            }
            // "YuGo-Medium" 
            public string GetFontPs()
            {
                return GetPointerStringUTF8(fontPS, fontPSSize);
            }

            public bool IsBold() { return (fontStyle & 0x01) != 0; }     //!< 太字
            public bool IsItalic() { return (fontStyle & 0x02) != 0; }   //!< 斜体
            public bool IsUnderLine() { return (fontStyle & 0x04) != 0; }    //!< 下線
            public bool IsShadow() { return (fontStyle & 0x08) != 0; }   //!< 影
            public bool IsDoubleUnderLine() { return (fontStyle & 0x10) != 0; }  //!< 二重下線
            public bool IsStrikeThrough() { return (fontStyle & 0x20) != 0; }    //!< 傍線
            // テキストの水平方向配置の取得
            public HorizontalAlignment GetHorizontalAlignment()
            {
                var alignment = HorizontalAlignment.Center;
                // Only the low four bits are tested, and only single-bit values match: textAlign
                // 0x41 gives low bits 0x1, so Left, while 0 or 0x03 matches no case and keeps the
                // Center default.
                switch (textAlign & 0b00001111)
                {
                    case 0x01:
                        alignment = HorizontalAlignment.Left;
                        break;
                    case 0x02:
                        alignment = HorizontalAlignment.Center;
                        break;
                    case 0x04:
                        alignment = HorizontalAlignment.Right;
                        break;
                    case 0x08:
                        alignment = HorizontalAlignment.Stretch;
                        break;
                }
                return alignment;
            }
            // テキストの垂直方向配置の取得
            public VerticalAlignment GetVerticalAlignment()
            {
                var alignment = VerticalAlignment.Center;
                // The high four bits are tested the same way: textAlign 0x41 gives 0x40, so
                // Bottom; any other combination stays Center.
                switch (textAlign & 0b11110000)
                {
                    case 0x10:
                        alignment = VerticalAlignment.Top;
                        break;
                    case 0x20:
                        alignment = VerticalAlignment.Center;
                        break;
                    case 0x40:
                        alignment = VerticalAlignment.Bottom;
                        break;
                    case 0x80:
                        alignment = VerticalAlignment.Stretch;
                        break;
                }
                return alignment;
            }
            // システムフォントを使用する
            public bool UseSystemFont()
            {
                // Any nonzero int counts as true.
                return useSystemFont != 0;
            }
        }
        /// <summary>
        /// フォームのコントロールの属性情報を取得
        /// </summary>
        /// <param name="uniId">Id</param>
        public static ControlInfo GetControlInfo(long uniId)
        {
            // A fresh object per call, so earlier results are not overwritten.
            ControlInfo info = new ControlInfo();
            // Status ignored; on failure the fields keep their defaults of zero.
            CsCppGetControlInfo(uniId, info);
            return info;
        }

        private static int CsCppGetPrevNextControlTextInfo(long uniId, [In, Out] PrevNextControlTextInfo info)
        {
            return NativeCall(() => { return NativeMethod.CsCppGetPrevNextControlTextInfo(uniId, info); });
        }
        /// <summary>
        /// Three 8-byte ids in sequence, written back by native code through [In] [Out].
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PrevNextControlTextInfo
        {
            public long uniId;
            public long nextUniId;
            public long previousUniId;
        }
        /// <summary>
        /// フォームのコントロールの続きの文章
        /// </summary>
        /// <param name="uniId">Id</param>
        public static PrevNextControlTextInfo GetPrevNextControlTextInfo(long uniId)
        {
            // Fields stay 0 when native code writes nothing, since the status is ignored.
            PrevNextControlTextInfo info = new PrevNextControlTextInfo();
            CsCppGetPrevNextControlTextInfo(uniId, info);
            return info;
        }
       
        private static int CsCppFixedScreenDirection()
        {
            // No arguments; the public wrapper drops the status.
            return NativeCall(() => { return NativeMethod.CsCppFixedScreenDirection(); });
        }
        public static void FixedScreenDirection()
        {
            CsCppFixedScreenDirection();
        }
        private static int CsCppReleaseScreenDirection()
        {
            return NativeCall(() => { return NativeMethod.CsCppReleaseScreenDirection(); });
        }
        public static void ReleaseScreenDirection()
        {
            // Status discarded, as in FixedScreenDirection.
            CsCppReleaseScreenDirection();
        }
        //=============================================
        // ロジックの実行
        //=============================================
        // @param methodId  実行するメソッド Id
        // #param parameters Parameter
        // #param separator Separator
        public static void ScriptLogicExec(long llMethodId, string parameters, string separator)
        {
            // Null parameters or separator throw ArgumentNullException from GetBytes.
            var bytesParameters = Encoding.UTF8.GetBytes(parameters);
            var bytesSeparator = Encoding.UTF8.GetBytes(separator);
            // Called directly rather than through NativeCall, so an access violation here is not
            // turned into UnmanagedCodeException; the status is dropped.
            CsCppScriptLogicExec(llMethodId, bytesParameters, bytesSeparator);
        }

        private static int CsCppComPortRecv(string name, byte[] data)
        {
            // Encoded before the lambda, so a null name throws ArgumentNullException outside
            // NativeCall.
            var nameBytes = Encoding.UTF8.GetBytes(name);
            // data.Length is read inside the lambda, so a null data array throws
            // NullReferenceException during NativeCall; it passes through unwrapped because only
            // access violations are converted.
            return NativeCall(() => { return NativeMethod.CsCppComPortRecv(nameBytes, data, data.Length); });
        }
        public static void OnComPortRecv(string name, byte[] data)
        {
            // Status discarded; the caller gets no signal that the received bytes were rejected.
            CsCppComPortRecv(name, data);
        }
    }
}
