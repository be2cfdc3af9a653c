/*
 * Defines a method as an ordered list of LogicInfo steps, together with the id enums for
 * components and parameter types and two metadata classes, UniParamInfo and UniComponent, that
 * describe components and their parameter slots. The method is serialized to XML as a Method
 * element with Logic children, and SetupParent, FinishInitialization, MarkSaved and CheckDirty
 * each pass down through its steps to their parameters. BinarySerialize writes a separate binary
 * form. It drops comment and unknown steps, writes a method record listing the kept step ids, then
 * writes each kept step followed by its parameters, turning references between steps into offsets
 * relative to the referring step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    #region ロジックコンポーネントのリスト
    // Method在lLogicクラスは、編集/実行用のロジックを格納する際に使用する
    [XmlRoot("Method")]
    public partial class MethodInfo : RollbackableModel, IUniObject
    {
        #region ロジムコンポーネントのID
        /// <summary>
        /// Component ids are stored as a uint attribute in XML and as a long in the binary form, so
        /// only the numbers are persisted, not the names. A value that has been saved must keep its
        /// number.
        /// </summary>
        public enum COMPONENT_ID : uint
        {
            #region その他
            /// <summary>
            /// Zero is also the component of a newly constructed step, and BinarySerialize leaves
            /// out any step that still carries it.
            /// </summary>
            COMPID_UNKNOWN = 0x00000000,
            #endregion

            #region プロジェクト
            COMPID_PRJ_EXIT = 0x00000010,   // アプリ、ロジック終了
            #endregion

            #region 構文
            /// <summary>
            /// Steps with this id are treated as comments: IsCommentComponent reports them, and
            /// BinarySerialize leaves them out.
            /// </summary>
            COMPID_SYTX_COMMENT = 0x00100010,
            COMPID_SYTX_IF = 0x00100020,
            COMPID_SYTX_IIF = 0x00100025,
            COMPID_SYTX_IF_BEGIN = 0x00100030,
            COMPID_SYTX_ELSE_IF = 0x00100035,
            COMPID_SYTX_ELSE = 0x00100040,
            COMPID_SYTX_END_IF = 0x00100050,
            COMPID_SYTX_FOR = 0x00100060,
            COMPID_SYTX_FOR_BEGIN = 0x00100070,
            COMPID_SYTX_FOREACH = 0x00100080,
            COMPID_SYTX_WHILE = 0x00100090,
            COMPID_SYTX_END_LOOP = 0x001000A0,
            COMPID_SYTX_EXEC = 0x001000B0,
            COMPID_SYTX_RETURN = 0x001000C0,
            COMPID_SYTX_EXIT = 0x001000D0,
            COMPID_SYTX_PARAMETER = 0x001000E0,
            COMPID_CTRL_REQUIRED = 0x001000f0, // パラメータチェック
            COMPID_SYTX_DEBUG_LOG = 0x00100100,
            COMPID_SYTX_GET_LAST_ERROR = 0x00100110,
            COMPID_SYTX_GET_ERROR_TEXT = 0x00100120,
            COMPID_SYTX_GET_VAR = 0x00100400,  // 変数取得
            COMPID_SYTX_SET_VAR = 0x00100410,  // 変数宣言
            COMPID_SYTX_GET_GLOBAL_VAR = 0x00100500,  // グローバル変数取得
            COMPID_SYTX_SET_GLOBAL_VAR = 0x00100510,  // グローバル変数宣言
            COMPID_SYTX_INIT_GLOBAL_VAR = 0x00100520,  // グローバル変数初期化
            COMPID_SYTX_WAIT = 0x00100530,  // 待機
            COMPID_SYTX_START_TIMER = 0x00100610,  // 時間計測開始
            COMPID_SYTX_STOP_TIMER = 0x00100620,  // 時間計測終了
            COMPID_SYTX_TIMER_COUNT = 0x00100630,  // 経過時間
            COMPID_SYTX_ASYNC_EXEC = 0x00100640,  // 非同期実行
            COMPID_SYTX_GET_PREFERENCE = 0x00100710,  // プリファレンス取得
            COMPID_SYTX_SET_PREFERENCE = 0x00100720,  // プリファレンス設定
            COMPID_SYTX_DELETE_PREFERENCE = 0x00100730,  // プリファレンス削除
            COMPID_SYTX_APP_IMPORT = 0x00100810,  // アプリcall
            COMPID_SYTX_APP_IMPORT_PATH = 0x00100820,  // アプリパスcall
            COMPID_SYTX_APP_EXECUTE = 0x00100830,  // アプリ実行
            #endregion

            #region 計算
            COMPID_CALC_ADD = 0x01100010,
            COMPID_CALC_SUBTRACT = 0x01100020,
            COMPID_CALC_MULTIPLY = 0x01100030,
            COMPID_CALC_DIVIDE = 0x01100040,
            COMPID_CALC_MOD = 0x01100050,
            COMPID_CALC_CEIL = 0x01100100,
            COMPID_CALC_FLOOR = 0x01100110,
            COMPID_CALC_FIX = 0x01100120,
            COMPID_CALC_ROUND = 0x01100130,
            COMPID_CALC_ABS = 0x01100200,
            COMPID_CALC_RANDOM = 0x01100300,
            #endregion

            #region 文字列
            COMPID_STR_CONCAT = 0x01200010,
            COMPID_STR_LENGTH = 0x01200020,
            COMPID_STR_TRIM = 0x01200030,
            COMPID_STR_SUBSTRING = 0x01200040,
            COMPID_STR_FIND = 0x01200050,
            COMPID_STR_REPLACE = 0x01200060,
            COMPID_STR_UPPERCASE = 0x01200070,
            COMPID_STR_LOWERCASE = 0x01200080,
            COMPID_STR_CONV_TO_NUMBER = 0x01200085,
            COMPID_STR_GREP = 0x01200090,
            COMPID_STR_FORMAT = 0x01200100,
            COMPID_STR_CREATE_PARAMS = 0x01200110,
            COMPID_STR_CONVERT = 0x01200120,
            COMPID_STR_BASE64_ENCODE = 0x01200130,
            COMPID_STR_BASE64_DECODE = 0x01200140,
            COMPID_STR_HASH = 0x01200150,
            COMPID_STR_ENCRYPT = 0x01200160,
            COMPID_STR_DECRYPT = 0x01200170,
            #endregion

            #region ディクショナリ
            COMPID_DICT_CREATE = 0x01300010,
            COMPID_DICT_GET = 0x01300020,
            COMPID_DICT_ADD = 0x01300030,
            COMPID_DICT_COUNT = 0x01300040,
            COMPID_DICT_SPLIT = 0x01300050,
            COMPID_DICT_SPLIT_KEY_VALUE = 0x01300052,
            COMPID_DICT_WRITE_XML = 0x01300060,
            COMPID_DICT_READ_XML = 0x01300070,
            COMPID_DICT_WRITE_DB = 0x01300080,
            COMPID_DICT_READ_DB = 0x01300090,
            COMPID_DICT_WRITE_JSON = 0x013000A0,
            COMPID_DICT_READ_JSON = 0x013000B0,
            COMPID_DICT_WRITE_CSV = 0x013000C0,
            COMPID_DICT_READ_CSV = 0x013000D0,
            #endregion

            #region 時間
            COMPID_DATETIME_CREATE = 0x01400010,
            COMPID_DATETIME_NOW = 0x01400020,
            COMPID_DATETIME_NOW_MS = 0x01400030,
            COMPID_DATETIME_GET_YEAR = 0x01400100,
            COMPID_DATETIME_GET_MONTH = 0x01400110,
            COMPID_DATETIME_GET_DAY = 0x01400120,
            COMPID_DATETIME_GET_HOUR = 0x01400130,
            COMPID_DATETIME_GET_MINUTE = 0x01400140,
            COMPID_DATETIME_GET_SECOND = 0x01400150,
            COMPID_DATETIME_GET_AGE = 0x01400200,
            COMPID_DATETIME_ADD_YEARS = 0x01400300,
            COMPID_DATETIME_ADD_MONTHS = 0x01400310,
            COMPID_DATETIME_ADD_DAYS = 0x01400320,
            COMPID_DATETIME_ADD_HOURS = 0x01400330,
            COMPID_DATETIME_ADD_MINUTES = 0x01400340,
            COMPID_DATETIME_ADD_SECONDS = 0x01400350,
            COMPID_DATETIME_ADD_DATETIME = 0x01400360,
            COMPID_DATETIME_SUB_DATETIME = 0x01400370,
            COMPID_DATETIME_ADD_DATETIME2 = 0x01400380,
            COMPID_DATETIME_ROUND_UP = 0x01400410,
            COMPID_DATETIME_ROUND_DOWN = 0x01400420,
            COMPID_DATETIME_DIFF = 0x01400500,
            #endregion

            #region イメージ
            COMPID_IMAGE_CONVERT = 0x01600010,
            #endregion

            #region バイナリ
            COMPID_BINARY_CREATE = 0x01700010,
            COMPID_BINARY_GET = 0x01700020,
            COMPID_BINARY_LENGTH = 0x01700040,
            COMPID_BINARY_CONV_TO_BINARY = 0x01700060,
            COMPID_BINARY_CONV_TO_STRING = 0x01700070,
            COMPID_BINARY_CALC_CRC = 0x01700090,
            #endregion

            #region ビジュアルパーツ
            COMPID_CTRL_GET_CONTENT = 0x02000010,   // 値取得
            COMPID_CTRL_SET_CONTENT = 0x02000020,   // 値設定
            COMPID_CTRL_GET_ENABLED = 0x02000030,   // 入力可能状態取得
            COMPID_CTRL_SET_ENABLED = 0x02000040,   // 入力可能状態設定
            COMPID_CTRL_GET_VISIBLE = 0x02000050,   // 表示状態取得
            COMPID_CTRL_SET_VISIBLE = 0x02000060,   // 表示状態設定
            COMPID_CTRL_SET_BACKGROUND = 0x02000070,   // 背景設定
            COMPID_CTRL_CLEAR = 0x02000080,   // クリア
            COMPID_CTRL_SET_FOREGROUND_COLOR = 0x02000090,   // 文字色設定
            COMPID_CTRL_SET_BACKGROUND_COLOR = 0x020000A0,   // 背景色設定
            COMPID_CTRL_SET_BORDER_COLOR = 0x020000B0,   // 枠色設定
            COMPID_CTRL_REFRESH = 0x020000C0,   // リフレッシュ
            COMPID_CTRL_GET_LEFT = 0x02000110,   // 左位置取得
            COMPID_CTRL_SET_LEFT = 0x02000120,   // 左位置設定
            COMPID_CTRL_GET_TOP = 0x02000130,   // 上位置取得
            COMPID_CTRL_SET_TOP = 0x02000140,   // 上位置設定
            COMPID_CTRL_GET_WIDTH = 0x02000150,   // 幅取得
            COMPID_CTRL_SET_WIDTH = 0x02000160,   // 幅設定
            COMPID_CTRL_GET_HEIGHT = 0x02000170,   // 高さ取得
            COMPID_CTRL_SET_HEIGHT = 0x02000180,   // 高さ設定
            COMPID_CTRL_GET_TAG = 0x02000190,   // タグ取得
            COMPID_CTRL_SET_TAG = 0x020001A0,   // タグ設定
            COMPID_CTRL_SET_DISABLED_FOREGROUND_COLOR = 0x020001B0,   // 非活性時の文色設定
            COMPID_CTRL_SET_DISABLED_BACKGROUND_COLOR = 0x020001C0,   // 非活性時の背景色設定
            COMPID_CTRL_SET_DISABLED_BORDER_COLOR = 0x020001D0,    // 非活性時の枠色設定
            COMPID_CTRL_GET_PLACE_HOLDER = 0x020001E0,    // プレースホルダー取得
            COMPID_CTRL_SET_PLACE_HOLDER = 0x020001F0,    // プレースホルダー設定
            COMPID_CTRL_GET_CONTENT_BYNAME = 0x02000210,   // 値取得(名称)
            COMPID_CTRL_SET_CONTENT_BYNAME = 0x02000220,   // 値設定(名称)
            COMPID_CTRL_SET_FOCUS = 0x02000230,   // フォーカス設定
            COMPID_GRID_SCROLLER = 0x02300010,   // グリッドスクローラー
            COMPID_CALENDAR_GET_DAYOFWEEK_DISPLAY = 0x02900010,   // 曜日:表示取得
            COMPID_CALENDAR_SET_DAYOFWEEK_DISPLAY = 0x02900020,   // 曜日:表示設定
            COMPID_CALENDAR_GET_DAYOFWEEK_NUMBER = 0x02900030,   // 曜日:番号取得
            COMPID_CALENDAR_SET_DAYOFWEEK_NUMBER = 0x02900040,   // 曜日:番号設定
            COMPID_CALENDAR_GET_GROUP = 0x02900110,   // グループ取得
            COMPID_CALENDAR_SET_GROUP = 0x02900120,   // グループ設定
            COMPID_CALENDAR_GET_CORE_STARTTIME = 0x02900130,   // 開始時間取得
            COMPID_CALENDAR_SET_CORE_STARTTIME = 0x02900140,   // 開始時間設定
            COMPID_CALENDAR_GET_CORE_ENDTIME = 0x02900150,   // 終了時間取得
            COMPID_CALENDAR_SET_CORE_ENDTIME = 0x02900160,   // 終了時間設定
            COMPID_CALENDAR_SET_CORE_TIME = 0x02900170,   // 時間設定
            COMPID_CALENDAR_SET_FROM_FIELD_ID = 0x02900210,   // 開始フィールドID設定
            COMPID_CALENDAR_SET_TO_FIELD_ID = 0x02900220,   // 終了フィールドID設定
            COMPID_CALENDAR_SET_TEXT_FIELD_ID = 0x02900230,   // テキストフィールドID設定
            COMPID_CALENDAR_SET_CELLCOLOR_FIELD_ID = 0x02900240,   // セル色フィールドID設定
            COMPID_CALENDAR_SET_ALLDAYTASK_FIELD_ID = 0x02900250,   // 終日フィールドID設定
            COMPID_CALENDAR_SET_ICON_FIELD_ID = 0x02900260,   // アイコンフィールドID設定
            COMPID_CALENDAR_SET_GROUPID_FIELD_ID = 0x02900270,   // グループ番号フィールド設定
            COMPID_CALENDAR_SET_TIME_POSITION = 0x02900280,   // 時刻位置設定
            COMPID_CALENDAR_GET_CURRENT_WEEK = 0x02900310,   // カレンダー:週取得
            COMPID_CALENDAR_SET_DRAW_START_WEEK = 0x02900320,   // カレンダー:週設定
            COMPID_CALENDAR_GET_CURRENT_DATE = 0x02900330,   // カレンダー:現在日取得
            COMPID_SUBFORM_SCROLLER = 0x02A00010,   // サブフォームスクローラー
            COMPID_SUBFORM_CHANGE = 0x02A00020,   // サブフォーム切り替え
            COMPID_SUBFORM_GET_SCALE = 0x02A00030,   // スケール取得
            COMPID_SUBFORM_SET_SCALE = 0x02A00040,   // スケール設定
            #endregion

            #region フォーム
            COMPID_FORM_CHANGE = 0x03000010,   // フォーム切り替え
            COMPID_FORM_GET_WIDTH = 0x03000020,   // フォーム幅取得
            COMPID_FORM_GET_HEIGHT = 0x03000030,   // フォーム高さ取得
            COMPID_FORM_INIT = 0x03000110,   // フォーム初期化
            COMPID_FORM_GET_NAME = 0x03000F20,   // 簡易フォーム名取得
            #endregion

            #region ダイアログ
            COMPID_DIALOG_INPUT = 0x03100010,   // 値入力ダイアログ
            COMPID_DIALOG_WEBBROWSER = 0x03100020,   // ウェブブラウザダイアログ
            COMPID_DIALOG_INNBROWSER = 0x03100021,   // 内部ウェブブラウザダイアログ
            COMPID_DIALOG_CREATENEWMAIL = 0x03100030,   // メール作成ダイアログ
            COMPID_DIALOG_TEL = 0x03100040,   // 電話ダイアログ
            COMPID_DIALOG_POPUP = 0x03100050,   // ポップアップメニューダイアログ
            COMPID_DIALOG_POPUP_DB = 0x03100060,   // ポップアップメニューダイアログ(DB)
            COMPID_DIALOG_SELECT_FOLDER = 0x03110000,   // フォルダー選択ダイアログ
            COMPID_DIALOG_SELECT_FILE = 0x03110001,   // ファイル選択ダイアログ
            #endregion

            #region メッセージ
            COMPID_MSG_MSGBOX = 0x03200010,   // メッセージボックス
            COMPID_MSG_TOAST = 0x03200020,   // トースト
            COMPID_MSG_NOTIFICATION = 0x03200030,   // 通知
            COMPID_MSG_WAITING_ON = 0x03200040,   // 待機アニメーション表示
            COMPID_MSG_WAITING_OFF = 0x03200050,   // 待機アニメーション削除
            #endregion

            #region データベース
            COMPID_DB_SELECT = 0x04100010,   // 検索選択
            COMPID_DB_INSERT = 0x04100020,   // 新規追加
            COMPID_DB_UPDATE = 0x04100030,   // 情報更新
            COMPID_DB_DELETE = 0x04100040,   // 情報削除
            COMPID_DB_SQL = 0x04100050,   // SQL*直接実行
            COMPID_DB_CURSOR = 0x04100060,   // カーソル開く
            COMPID_DB_SELECT2 = 0x04100070,   // フォーム検索選択
            COMPID_DB_BEGIN_TRANS = 0x04100110,   // トランザクション開始
            COMPID_DB_COMMIT = 0x04100120,   // コミット
            COMPID_DB_ROLLBACK = 0x04100130,   // ロールバック
            COMPID_DB_EVAL = 0x04100210,   // SQL*集計実行
            COMPID_DB_COMPACT = 0x04100310,   // DBファイル最適化
            COMPID_DB_GET_FIELD_ID = 0x04100410,   // フィールドID取得
            #endregion

            #region データセット
            COMPID_DATASET_READ = 0x04180010,   // 参照開く
            COMPID_DATASET_UPDATE = 0x04180020,   // 内容更新
            COMPID_DATASET_SET_POSITION = 0x04180030,   // カーソル細動設定
            COMPID_DATASET_ADD_NEW = 0x04180040,   // 新規追加
            COMPID_DATASET_DELETE = 0x04180050,   // 指定行削除
            COMPID_DATASET_FILTER = 0x04180060,   // フィルタ設定
            COMPID_DATASET_GET_LINE = 0x04180070,   // 現行データ取得
            COMPID_DATASET_GET_COUNT = 0x04180080,   // 件数数取得
            COMPID_DATASET_GET_POSITION = 0x04180090,   // カーソル位置取得
            COMPID_DATASET_GET_UPDATE = 0x041800A0,   // 更新状態取得
            COMPID_DATASET_RESET_POSITION = 0x041800B0,   // カーソル位置リセット
            #endregion

            #region ネットワーク
            COMPID_NET_GET = 0x04200010,   // GET*検索
            COMPID_NET_GET2 = 0x04200011,   // GET*検索検証
            COMPID_NET_GET3 = 0x04200012,   // GET*検索ファイルパス
            COMPID_NET_POST = 0x04200020,   // POST*検索
            COMPID_NET_POST2 = 0x04200021,   // POST*検索検証
            COMPID_NET_POST3 = 0x04200022,   // POST*検索ファイルパス
            COMPID_NET_SET_CURL_TIMEOUT = 0x04200030,   // cURLタイムアウト設定
            COMPID_NET_SET_CURL_KEEP_ALIVE = 0x04200032,   // cURL存続設定
            COMPID_NET_SET_CURL_KEEP_IDLE = 0x04200034,   // cURL手動待機検査起動設定
            COMPID_NET_SET_CURL_KEEP_INTERVAL = 0x04200036,   // cURL手動繰り返し検査起動間隔設定
            COMPID_NET_SET_PROXY = 0x04200040,     // プロキシ設定
            COMPID_NET_FILE_DOWNLOAD = 0x04200050,     // ファイルダウンロード
            #endregion

            #region ファイル
            COMPID_FILE_READ = 0x04300010,   // ファイル読込
            COMPID_FILE_WRITE = 0x04300020,   // ファイル書込
            COMPID_FILE_DELETE = 0x04300030,   // ファイル削除
            COMPID_FILE_IMAGE_READ = 0x04300040,   // 画像ファイル読込
            COMPID_FILE_APPEND = 0x04300050,   // ファイル追記
            COMPID_FILE_READ_RANGE = 0x04300060,   // ファイル範囲読込
            COMPID_FILE_PDF_VIEW = 0x04300070,   // PDFファイル内部表示
            COMPID_FILE_GET_SPECIAL_DIRECTORY = 0x04300080,   // フォルダ取得
            COMPID_FILE_PDF_WRITE = 0x04300090,   // PDFファイル内部書込
            COMPID_FILE_PDF_WRITE_OPEN = 0x04300091,   // PDFファイル内部書込開始
            COMPID_FILE_PDF_WRITE_CLOSE = 0x04300092,   // PDFファイル内部書込終了
            COMPID_FILE_PRINT = 0x043000A0,   // 印刷
            #endregion

            #region 機能
            COMPID_DEV_BATTERY = 0x04400010,   // 残量
            COMPID_DEV_CHARGE = 0x04400020,   // 充電状態
            COMPID_DEV_RADIOWAVE = 0x04400030,   // 電波強度
            COMPID_DEV_CAMERASTART = 0x04400040,   // カメラ起動
            COMPID_DEV_START_GPS = 0x04400051,   // 位置情報取得開始
            COMPID_DEV_STOP_GPS = 0x04400052,   // 位置情報取得終了
            COMPID_DEV_SET_GPS_TIMEOUT = 0x04400057,   // 位置情報取得最大秒数設定
            COMPID_DEV_GET_LATITUDE = 0x04400058,   // 緯度取得
            COMPID_DEV_GET_LONGITUDE = 0x04400059,   // 経度取得
            COMPID_DEV_DECODE_QRCODE = 0x04400060,   // ２次元解析
            COMPID_DEV_VIBRATION = 0x04400070,   // バイブレーション
            COMPID_DEV_MOVIE_PLAY = 0x04400080,   // 動作再生
            COMPID_DEV_GET_TELNUMBER = 0x04400090,   // 電話番号取得
            COMPID_DEV_SOUND_PLAY = 0x044000A0,   // サウンド再生
            COMPID_DEV_SOUND_PLAY_SYSTEM = 0x044000B0,   // サウンド再生(OS依存)
            COMPID_DEV_SOUND_STOP = 0x044000C0,   // サウンド停止
            COMPID_DEV_AUTHENTICATE = 0x044000D0,   // 生体認証
            COMPID_DEV_TEXT_TO_SPEECH = 0x04400110,  // Text To Speach開始
            COMPID_DEV_STOP_SPEECH = 0x04400120,  // Text To Speach停止
            COMPID_DEV_BLE_START = 0x04400210,   // Bluetooth読込開始
            COMPID_DEV_BLE_DEVICE_INFO = 0x04400220,   // Bluetoothデバイス情報
            COMPID_DEV_IBEACON_READ = 0x04400230,   // iBeacon読込
            COMPID_DEV_EDDYSTONE_NAME_INFO = 0x04400240,   // Eddystone読込
            COMPID_DEV_BLE_READ = 0x04400250,   // Bluetooth値読込
            COMPID_DEV_BLE_WRITE = 0x04400260,   // Bluetooth値書込
            COMPID_DEV_BLE_STOP = 0x04400270,   // Bluetooth読込終了
            COMPID_DEV_IBEACON_START = 0x04400280,  // iBeacon送信開始
            COMPID_DEV_IBEACON_STOP = 0x04400290,  // iBeacon送信停止
            COMPID_DEV_EDDYSTONE_NAME_START = 0x044002A0,   // Eddystone送信開始
            COMPID_DEV_EDDYSTONE_NAME_STOP = 0x044002B0,   // Eddystone送信停止
            COMPID_DEV_EDDYSTONE_UID_START = 0x044002C0,   // Eddystone(UID)送信開始
            COMPID_DEV_EDDYSTONE_UID_INFO = 0x044002D0,    // Eddystone(UID)情報
            COMPID_DEV_EDDYSTONE_UID_STOP = 0x044002E0,   // Eddystone(UID)送信停止
            COMPID_DEV_NFC_READ = 0x04400310,   // NFC値読込
            COMPID_DEV_NFC_WRITE = 0x04400320,   // NFC値書込
            #endregion

            #region プッシュ通信
            COMPID_PUSH_GET_ID = 0x04500010,   // 端末識別コード取得
            COMPID_PUSH_GET_SAVED_ID = 0x04500020,   // 退避済み端末識別コード取得
            #endregion

            #region クリップボード
            COMPID_CLIPBOARD_CLEAR = 0x04600010,   // クリアー
            COMPID_CLIPBOARD_GET = 0x04600020,   // コピー取得
            COMPID_CLIPBOARD_SET = 0x04600030,   // コピー設定
            #endregion

            #region シリアル通信
            COMPID_COMPORT_OPEN = 0x04700010,   // COMポート開く
            COMPID_COMPORT_CLOSE = 0x04700020,   // COMポート閉じる
            COMPID_COMPORT_SEND = 0x04700030,   // COMポート送信
            #endregion

            #region Excel
            COMPID_EXCEL_OPEN = 0x06000010,   // Excel開く
            COMPID_EXCEL_CLOSE = 0x06000011,   // Excel閉じる
            COMPID_EXCEL_SAVE = 0x06000012,   // Excel保存
            COMPID_EXCEL_READ_LINE = 0x06000030,   // Excel行読込
            COMPID_EXCEL_WRITE_IMAGE = 0x06000050,   // Excelイメージセル
            COMPID_EXCEL_WRITE_TEXT = 0x06000051,   // Excelテキストセル
            COMPID_EXCEL_COPY_LINE = 0x06000070,   // Excel行コピー
            COMPID_EXCEL_PASTE_LINE = 0x06000071,   // Excel行貼り付け
            COMPID_EXCEL_COPY_RANGE = 0x06000072,   // Excel範囲コピー
            COMPID_EXCEL_PASTE_RANGE = 0x06000073,   // Excel範囲貼り付け
            COMPID_EXCEL_SET_LINE_STYLE = 0x06000090,   // Excel行書式設定
            COMPID_EXCEL_REPLACE_LINE = 0x06000055,   // Excel文字置換(行)
            COMPID_EXCEL_REPLACE_TEXT = 0x06000056,   // Excel文字置換(セル)
            #endregion

            #region オリジナル
            COMPID_ORGN_SCRIPT = 0x07100010,   // スクリプト
            COMPID_ORGN_CALL_APP = 0x07100020,   // アプリ呼出し
            COMPID_ORGN_INOUT_STRING = 0x07100030,   // 入出力情報
            COMPID_ORGN_GET_COLOR = 0x07100040,   // 色情報取得
            COMPID_ORGN_GET_RESOURCE = 0x07100050,   // リソース情報取得
            COMPID_ORGN_GET_OS_VERSION = 0x07100060,   // 対象OS情報取得
            COMPID_ORGN_GET_APP_VERSION = 0x07100061,   // アプリバージョン情報取得
            COMPID_ORGN_GET_ENGINE_VERSION = 0x07100062,   // エンジンバージョン情報取得
            COMPID_ORGN_ABOUNT_LIBRARIES = 0x07100070,   // ライブラリー情報取得
            COMPID_ORGN_CALL_APP_WAIT = 0x07100080,   // アプリ呼出し待機
            COMPID_UNIBAAS_FILE_DOWNLOAD = 0x07200010,   // unibaasファイルダウンロード
            COMPID_TEST_01 = 0x0FFF0010,    // テスト01
            #endregion
        }

        // 説明文に使用するパターン選択ID
        public enum EXPLAN_ID
        {
            EXPID_PTN1 = 0,
            EXPID_PTN2 = 1,
            EXPID_PTN3 = 2,
            EXPID_PTN4 = 3,
            EXPID_PTN5 = 4,
            EXPID_PTN6 = 5,
        }

        /// <summary>
        /// Kinds of value held in a parameter's TargetId1. BinarySerialize uses 1 to 4 as stored,
        /// but first turns a stored 1 into 11, 12 or 13 according to the parameter type before
        /// choosing what to write.
        /// </summary>
        public const long PARAM_VALUE_TYPE_VALUE = 1;
        public const long PARAM_VALUE_TYPE_RESULT = 2;
        public const long PARAM_VALUE_TYPE_SENDER = 3;
        public const long PARAM_VALUE_TYPE_EXCEL = 4;
        public const long PARAM_VALUE_TYPE_TEXT = 11;
        public const long PARAM_VALUE_TYPE_NUMBER = 12;
        public const long PARAM_VALUE_TYPE_DATETIME = 13;

        // ロジック 有効/無効のタイプ見れば設定
        public enum LOGIC_TYPE : byte
        {
            VALUE_EXIST = 0,	// 有効状態のチェック
            VALUE_NULL = 1,     // 無効状態のチェック
        }

        // ロジックのパラメータタイプ  
        public enum PARAM_TYPE : byte
        {
            /// <summary>
            /// Byte-sized so ParamInfo.ParamTypeByte can cast it directly. BinarySerialize writes
            /// this byte for every parameter and picks the other fields from it. UNKNOWN,
            /// ARRAY_BEGIN and ARRAY_END match no case there, so only the type byte is written for
            /// them.
            /// </summary>
            UNKNOWN = 0,// 不明
            VALUE = 1,  // 整数値
            NUMBER = 11, // 数値
            TEXT = 21,  // 文字列(1行)
            TEXT_MULTI = 22,    // 文字列(複数行)
            TEXT_MULTI_TAB = 23,    // 文字列(複数行/タブ）
            DATETIME = 25,   // 日時
            RESULT = 28,    // 値
            OPTION = 31,    // オプション
            COLOR = 41, // 色
            FORM = 51,  // フォーム -> ターゲットIDIDは表示順、Nameにフォーム名登録
            FORM_CONTROL = 52,  // フォームコントロール(ボタン、チェックボックス)
            CONTROL = 53,   // コントロール(アプリファイル名)
            FORM_LAYOUT = 55,   // レイアウト名
            TABLE = 61, // テーブル
            TABLE_FIELD = 62, // テーブルフィールド
            FIELD = 63, // フィールド          
            METHOD = 71,    // ロジック
            LOGIC = 73, // ロジック選択
            LOGIC_NULL = 74,    // ロジック選択(空欄可)
            GLOBAL_VARIABLE = 81,   // グローバル変数
            APP_VERSION_NAME = 91,  // アプリバージョン名
            ENGINE_VERSION_NAME = 92,   // エンジンバージョン名
            ARRAY_BEGIN = 101,   // arrayビルド始まり
            ARRAY_END = 109,   // arrayビルド終わり
        }
        #endregion

        /// <summary>
        /// Describes one parameter slot of a component: its type, label, default text and whether
        /// it is shown, plus type-specific extras in Options, TargetControls and Params.
        /// </summary>
        public class UniParamInfo : RollbackableModel
        {
            private PARAM_TYPE _ParamType;
            private string _Name;
            private string _Default;
            private bool _Visibility;

            public PARAM_TYPE ParamType
            {
                get { return _ParamType; }
                set { SetProperty(val => _ParamType = val, _ParamType, value); }
            }

            public string Name
            {
                get { return _Name; }
                set { SetProperty(val => _Name = val, _Name, value); }
            }

            public string Default
            {
                get { return _Default; }
                set { SetProperty(val => _Default = val, _Default, value); }
            }

            public bool Visibility
            {
                get { return _Visibility; }
                set { SetProperty(val => _Visibility = val, _Visibility, value); }
            }

            /// <summary>
            /// Replaced as a whole through SetProperty, unlike TargetControls and Params, which are
            /// public fields changed in place.
            /// </summary>
            private Dictionary<long, string> _Options; // オプション時のみ設定

            public Dictionary<long, string> Options
            {
                get { return _Options; }
                set { SetProperty(val => _Options = val, _Options, value); }
            }

            public ObservableCollection<CONTROL_TYPE> TargetControls; // PARAM_TYPE.CONTROL時のみ設定

            public ObservableCollection<UniParamInfo> Params; // PARAM_TYPE.ARRAY_BEGIN時のみ設定

            /// <summary>
            /// Every collection starts empty and non-null, Default starts empty, and Visibility
            /// starts true. ParamType and Name keep their defaults, UNKNOWN and null.
            /// </summary>
            public UniParamInfo()
            {
                Default = "";
                Visibility = true;
                Options = new Dictionary<long, string>();
                TargetControls = new ObservableCollection<CONTROL_TYPE>();
                Params = new ObservableCollection<UniParamInfo>();
            }

            protected internal override void MarkSaved()
            {
                // Marks the slot, then each nested slot in Params.
                base.MarkSaved();

                Util.MarkSaved(Params);
            }

            public override bool CheckDirty()
            {
                // Only the slot's own flag and its Params entries are consulted.
                return IsDirty
                    || Util.CheckDirty(Params);
            }

            public override void FinishInitialization()
            {
                // MarkSaved runs after both subscriptions, leaving the slot and its nested slots
                // marked saved.
                this.SubscribeObserver(TargetControls);
                this.SubscribeObserver(Params);

                MarkSaved();
            }
        }

        /// <summary>
        /// Describes a component: its name, description, image path and explanation text, its
        /// parameter slots, and an optional delegate that builds explanation text from parameter
        /// values.
        /// </summary>
        public class UniComponent : RollbackableModel
        {
            private string _Name;
            private string _Description;
            private string _ImgPath;
            private string _Explanation;


            public string Name
            {
                get { return _Name; }
                set { SetProperty(val => _Name = val, _Name, value); }
            }

            public string Description
            {
                get { return _Description; }
                set { SetProperty(val => _Description = val, _Description, value); }
            }

            public string ImgPath
            {
                get { return _ImgPath; }
                set { SetProperty(val => _ImgPath = val, _ImgPath, value); }
            }

            public string Explanation
            {
                get { return _Explanation; }
                set { SetProperty(val => _Explanation = val, _Explanation, value); }
            }

            /// <summary>
            /// Components start enabled because this initializer runs before the constructor body.
            /// </summary>
            private bool _IsEnabled = true;
            public bool IsEnabled
            {
                get { return _IsEnabled; }
                set { SetProperty(val => _IsEnabled = val, _IsEnabled, value); }
            }

            /// <summary>
            /// Public field created empty by the constructor; it holds the component's parameter
            /// slots in order.
            /// </summary>
            public ObservableCollection<UniParamInfo> Params;

            /// <summary>
            /// Name may carry a group before a slash. "Calc/Add" gives "Calc", and "/Add" gives an
            /// empty string. "Add", an empty Name or a null Name give null. Text after a second
            /// slash is ignored.
            /// </summary>
            public string GroupName
            {
                get
                {
                    if (!string.IsNullOrEmpty(Name))
                    {
                        var lst = Name.Split('/');
                        if (lst.Length >= 2)
                        {
                            return lst[0];
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// Returns the part after the first slash: "Calc/Add" and "Calc/Add/X" both give "Add".
            /// Without a slash, or with an empty or null Name, Name itself is returned unchanged.
            /// </summary>
            public string MethodName
            {
                get
                {
                    if (!string.IsNullOrEmpty(Name))
                    {
                        var lst = Name.Split('/');
                        if (lst.Length >= 2)
                        {
                            return lst[1];
                        }
                    }

                    return Name;
                }
            }

            /// <summary>
            /// Receives the parameter values as strings and returns explanation text; the property
            /// stays null unless it is assigned.
            /// </summary>
            public delegate string ExplanationDelegate(string[] paramValues);
            private ExplanationDelegate _GetExplanation;
            public ExplanationDelegate GetExplanation
            {
                get { return _GetExplanation; }
                set { SetProperty(val => _GetExplanation = val, _GetExplanation, value); }
            }

            public UniComponent()
            {
                // Only Params is created here, so Name, Description, ImgPath, Explanation and the
                // delegate all start null.
                Params = new ObservableCollection<UniParamInfo>();
            }

            protected internal override void MarkSaved()
            {
                // Marks the component first, then each parameter slot in Params.
                base.MarkSaved();

                Util.MarkSaved(Params);
            }

            public override bool CheckDirty()
            {
                // Dirty if the component changed itself or if any slot in Params reports dirty.
                return IsDirty
                    || Util.CheckDirty(Params);
            }

            public override void FinishInitialization()
            {
                // MarkSaved follows the subscription, so the component and its slots start out
                // marked saved.
                this.SubscribeObserver(Params);

                MarkSaved();
            }
        }

        private const string ARRAY_END_TEXT = "\n";

        #region コンストラクタ
        /// <summary>
        /// A new method gets a fresh id, version 0.0, an empty group name and an empty step list.
        /// Name and Comment stay null.
        /// </summary>
        public MethodInfo()
        {
            UniId = Util.GenerateUniId();
            MajorVersion = 0;
            MinorVersion = 0;
            GroupName = "";
            LogicList = new ObservableCollection<LogicInfo>();
        }
        #endregion

        /// <summary>
        /// Not written to XML. SetupParent assigns it, and BinarySerialize reads it to find the
        /// method's position in the project.
        /// </summary>
        private ProjectInfo _ParentProject;
        [XmlIgnore]
        public ProjectInfo ParentProject
        {
            get { return _ParentProject; }
            set { SetProperty(val => _ParentProject = val, _ParentProject, value); }
        }
        /// <summary>
        /// Identifies the method. Step records in the binary form name it as their parent, and
        /// UniIdExists compares against it.
        /// </summary>
        private long _UniId;
        [XmlAttribute]
        public long UniId
        {
            get { return _UniId; }
            set { SetProperty(val => _UniId = val, _UniId, value); }
        }

        private byte _MajorVersion;
        [XmlAttribute]
        public byte MajorVersion
        {
            get { return _MajorVersion; }
            set { SetProperty(val => _MajorVersion = val, _MajorVersion, value); }
        }

        private byte _MinorVersion;
        [XmlAttribute]
        public byte MinorVersion
        {
            get { return _MinorVersion; }
            set { SetProperty(val => _MinorVersion = val, _MinorVersion, value); }
        }

        private string _Name;
        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set { SetProperty(val => _Name = val, _Name, value); }
        }

        private string _Comment;
        [XmlAttribute]
        public string Comment
        {
            get { return _Comment; }
            set { SetProperty(val => _Comment = val, _Comment, value); }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _GroupName;
        [XmlAttribute]
        public string GroupName
        {
            get { return _GroupName; }
            set { SetProperty(val => _GroupName = val, _GroupName, value); }
        }

        #region ロジックリスト
        /// <summary>
        /// Each step becomes a repeated Logic child of Method in list order, and that order decides
        /// the step indexes used by BinarySerialize.
        /// </summary>
        [XmlElement("Logic")]
        public ObservableCollection<LogicInfo> LogicList;

        // 保存済み変更マークを付ける
        protected internal override void MarkSaved()
        {
            base.MarkSaved();

            // Marks the method, then every step, and each step also marks its parameters.
            Util.MarkSaved(LogicList);
        }

        public override bool CheckDirty()
        {
            // Dirty when the method, or any step or parameter below it, reports a change.
            return IsDirty
                || Util.CheckDirty(LogicList);
        }

        public override void FinishInitialization()
        {
            // Subscribes first, then finishes every step, and marks the whole tree saved last.
            // This final call repeats the marking each step already did for itself.
            this.SubscribeObserver(LogicList);

            foreach (var logic in LogicList)
            {
                logic.FinishInitialization();
            }

            MarkSaved();
        }

        /// <summary>
        /// Links every step, and through the steps every parameter, to this method. All of them
        /// receive the Rollbacker taken from the project, and a null project clears it.
        /// </summary>
        public void SetupParent(ProjectInfo parent)
        {
            ParentProject = parent;
            Rollbacker = parent?.Rollbacker;

            foreach (var logic in LogicList)
            {
                logic.SetupParent(this);
            }
        }

        /// <summary>
        /// Writes the method, its kept steps and their parameters as consecutive records through
        /// the stream's WriteObject. Each record's fields are first gathered in a MemoryStream with
        /// WriteProperty. Records follow in the order method, step 0, its parameters, step 1, its
        /// parameters, and so on.
        /// </summary>
        public void BinarySerialize(Stream stream)
        {
            // Collects kept steps only: comment steps, found by flag or by component id, and steps
            // with component 0 are dropped. Step indexes and all relative offsets below count
            // positions in this list, not in LogicList.
            List<LogicInfo> newLogList = new List<LogicInfo>();

            for (int li = 0; li < LogicList.Count; li++)
            {
                LogicInfo logic = LogicList[li];
                if (!logic.IsComment && logic.ComponentId != COMPONENT_ID.COMPID_SYTX_COMMENT && logic.ComponentId != 0)
                {
                    newLogList.Add(logic);
                }
            }
            
            // Each MemoryStream only gathers the properties of one record and is disposed once
            // that record has been written.
            using (MemoryStream lms = new MemoryStream())
            {
                // Each kept step id takes 8 BitConverter bytes at offset i*8, in the same order as
                // the step records that follow; two kept steps give 16 bytes.
                byte[] logicIdBytes = new byte[newLogList.Count * 8];

                for (int i = 0; i < newLogList.Count; i++)
                {
                    BitConverter.GetBytes(newLogList[i].UniId).CopyTo(logicIdBytes, i * 8);
                }

                lms.WriteProperty(UNIJID.METHOD_LOGIC_ID_LIST, logicIdBytes);
                // The method record gets the method's UniId, the constant 1, and its position from
                // ParentProject.IndexOf. ParentProject must therefore be assigned before this
                // call.
                stream.WriteObject(UNIJID.METHOD, UniId, 1, ParentProject.IndexOf(this), lms);
            }

            // li counts kept steps, so it equals the step's position in logicIdBytes and is the
            // base for every relative offset below.
            for (int li = 0; li < newLogList.Count; li++)
            {
                LogicInfo logic = newLogList[li];
                using (MemoryStream lms = new MemoryStream())
                {
                    // The component id is widened to long for the step record.
                    lms.WriteProperty(UNIJID.LOGIC_COMPONENT_ID, (long)logic.ComponentId);

                    lms.WriteProperty(UNIJID.LOGIC_PARAM_ID_LIST, logic.GetParamIdBytes());
                    // Step records name the method's UniId as their parent and carry the step's
                    // index li among kept steps.
                    stream.WriteObject(UNIJID.LOGIC, logic.UniId, UniId, li, lms);
                }

                // Counts each parameter's position within its step. Every parameter of a kept step
                // is written, whatever its type.
                int pi = 0;

                foreach (var param in logic.ParamList)
                {
                    using (MemoryStream lms = new MemoryStream())
                    {

                        // The type byte is written first for every parameter; the switch below
                        // decides which other fields follow it.
                        lms.WriteProperty(UNIJID.PARAM_TYPE, param.ParamTypeByte);

                        switch (param.ParamType)
                        {
                            case PARAM_TYPE.TEXT:
                            case PARAM_TYPE.TEXT_MULTI:
                            case PARAM_TYPE.TEXT_MULTI_TAB:
                            case PARAM_TYPE.NUMBER:
                            case PARAM_TYPE.VALUE:
                            case PARAM_TYPE.DATETIME:
                            case PARAM_TYPE.RESULT:
                                // Value-carrying types always write TargetId1; whether TargetId2
                                // and a value follow depends on the kind computed below.
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);

                                {
                                    // TargetId1 holds the value kind. A plain value
                                    // (PARAM_VALUE_TYPE_VALUE) is narrowed by the parameter type.
                                    // For example, a NUMBER or integer VALUE parameter with
                                    // TargetId1 = 1 is written as kind 12.
                                    long valueType = param.TargetId1;
                                    // Only the number, integer, text and date-time types narrow a
                                    // stored 1. For RESULT the kind stays exactly as stored.
                                    switch (param.ParamType)
                                    {
                                        case PARAM_TYPE.NUMBER:
                                        case PARAM_TYPE.VALUE:
                                            valueType = valueType == PARAM_VALUE_TYPE_VALUE ? PARAM_VALUE_TYPE_NUMBER : valueType;
                                            break;

                                        case PARAM_TYPE.TEXT:
                                        case PARAM_TYPE.TEXT_MULTI:
                                        case PARAM_TYPE.TEXT_MULTI_TAB:
                                            valueType = valueType == PARAM_VALUE_TYPE_VALUE ? PARAM_VALUE_TYPE_TEXT : valueType;
                                            break;

                                        case PARAM_TYPE.DATETIME:
                                            valueType = valueType == PARAM_VALUE_TYPE_VALUE ? PARAM_VALUE_TYPE_DATETIME : valueType;
                                            break;
                                    }

                                    // A kind outside these cases writes nothing more. For example,
                                    // a RESULT parameter with TargetId1 = 1 is not narrowed and so
                                    // gets only its type and TargetId1.
                                    switch (valueType)
                                    {
                                        case PARAM_VALUE_TYPE_RESULT:
                                            // Looks for the referenced step among kept steps only
                                            // and writes its offset from the current step; a step
                                            // at index 2 referenced from index 5 gives -3. When no
                                            // kept step has that id, TARGET_ID2 is left out.
                                            for (int ri = 0; ri < newLogList.Count; ri++)
                                            {
                                                if (newLogList[ri].UniId == param.TargetId2)
                                                {
                                                    lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, (long)(ri - li));
                                                    break;
                                                }
                                            }
                                            break;

                                        // The sender kind passes TargetId2 through unchanged and
                                        // writes no value.
                                        case PARAM_VALUE_TYPE_SENDER:
                                            lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);
                                            break;

                                        // Text is written exactly as given, with TargetId2
                                        // alongside it.
                                        case PARAM_VALUE_TYPE_TEXT:
                                            lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);
                                            lms.WriteProperty(UNIJID.PARAM_VALUE, param.Text);

                                            break;

                                        // TargetId2 is written first, then the text as a long, a
                                        // double or a string, in that order of preference.
                                        case PARAM_VALUE_TYPE_NUMBER:
                                            lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);

                                            // Try long first so whole numbers such as "42" stay
                                            // integers. "4.5" falls through to double, and
                                            // anything else is written as the raw text. Both
                                            // parses read the text the same on every machine.
                                            if (long.TryParse(param.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long longValue))
                                            {
                                                lms.WriteProperty(UNIJID.PARAM_VALUE, longValue);
                                            }
                                            else if (double.TryParse(param.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double doubleValue))
                                            {
                                                // The long parse accepts only an optional sign and
                                                // surrounding spaces, so "1,234" fails there and
                                                // reaches this parse. This one allows thousands
                                                // separators and gives 1234.0.
                                                lms.WriteProperty(UNIJID.PARAM_VALUE, doubleValue);
                                            }
                                            else 
                                            {
                                                // Empty or non-numeric text, such as "abc", is
                                                // written as a string instead of a number.
                                                lms.WriteProperty(UNIJID.PARAM_VALUE, param.Text);
                                            }
                                            break;

                                        case PARAM_VALUE_TYPE_DATETIME:
                                            lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);

                                            // When parsing fails, TryParse leaves dateValue at
                                            // DateTime.MinValue, and that value is written instead
                                            // of an error.
                                            DateTime.TryParse(param.Text, out DateTime dateValue);

                                            // The parse above passes no culture, so it reads the
                                            // text with the current culture's date formats, unlike
                                            // the invariant numeric parses.
                                            lms.WriteProperty(UNIJID.PARAM_VALUE, dateValue);
                                            break;

                                        // The Excel kind passes TargetId2 through and writes the
                                        // text as given.
                                        case PARAM_VALUE_TYPE_EXCEL:
                                            lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);
                                            lms.WriteProperty(UNIJID.PARAM_VALUE, param.Text);
                                            break;
                                    }
                                }
                                break;

                            // Option parameters write only TargetId1.
                            case PARAM_TYPE.OPTION:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);
                                break;

                            // Colour parameters also write only TargetId1.
                            case PARAM_TYPE.COLOR:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);
                                break;

                            // These types name their target with TargetId1 alone.
                            case PARAM_TYPE.FORM:
                            case PARAM_TYPE.APP_VERSION_NAME:
                            case PARAM_TYPE.ENGINE_VERSION_NAME:
                            case PARAM_TYPE.TABLE:
                            case PARAM_TYPE.METHOD:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);
                                break;

                            // These types name their target with both ids.
                            case PARAM_TYPE.FORM_CONTROL:
                            case PARAM_TYPE.FORM_LAYOUT:
                            case PARAM_TYPE.TABLE_FIELD:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);
                                break;

                            // Only TargetId2 is written for these types.
                            case PARAM_TYPE.CONTROL:
                            case PARAM_TYPE.FIELD:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, param.TargetId2);
                                break;

                            case PARAM_TYPE.LOGIC:
                            case PARAM_TYPE.LOGIC_NULL:
                                {
                                    // Walks the full LogicList, comments included, while
                                    // newLogListIdx counts the kept steps passed so far. Once the
                                    // target id is seen, the first kept step at or after it
                                    // supplies the offset, so a reference to a comment step
                                    // resolves to the next kept step.
                                    bool isFindLogic = false;
                                    int newLogListIdx = 0;
                                    for (int preLg = 0; preLg < LogicList.Count; preLg++)
                                    {
                                        if (LogicList[preLg].UniId == param.TargetId2)
                                        {
                                            isFindLogic = true;
                                        }
                                        
                                        if (!LogicList[preLg].IsComment && LogicList[preLg].ComponentId != COMPONENT_ID.COMPID_SYTX_COMMENT && LogicList[preLg].ComponentId != 0)
                                        {
                                            if (isFindLogic)
                                            {
                                                // Example: LogicList is A, C (comment), B, D, so the
                                                // kept steps are A, B, D. A parameter on D (li = 2)
                                                // pointing at C matches at C, skips it, and stops at
                                                // B with newLogListIdx = 1, writing -1; pointing at
                                                // A writes -2. If the id is not found, or no kept
                                                // step follows it, nothing is written.
                                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID2, newLogListIdx - li);
                                                break;
                                            }
                                            newLogListIdx++;
                                        }
                                    }
                                }
                                break;

                            // Global variables are identified by TargetId1 only.
                            case PARAM_TYPE.GLOBAL_VARIABLE:
                                lms.WriteProperty(UNIJID.PARAM_TARGET_ID1, param.TargetId1);
                                break;
                        }

                        // Parameter records name the owning step's UniId as their parent and carry
                        // the position pi within that step.
                        stream.WriteObject(UNIJID.PARAM, param.UniId, logic.UniId, pi, lms);
                        pi++;
                    }
                }
            }

        }

        /// <summary>
        /// Searches the method, then its steps and their parameters, for the id. Zero never
        /// matches, and the first hit ends the search.
        /// </summary>
        public bool UniIdExists(long uniId)
        {
            if (uniId == 0)
            {
                return false;
            }

            if (uniId == UniId)
            {
                return true;
            }

            if (LogicList.Any(l => l.UniIdExists(uniId)))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
    #endregion
}
