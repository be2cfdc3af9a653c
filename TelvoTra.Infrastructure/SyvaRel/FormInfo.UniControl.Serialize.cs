/*
 * Turns one form control into binary object records written to a caller's stream. BinarySerialize
 * first writes the properties shared by every control kind into an in-memory buffer. It then adds
 * a set of properties chosen by ControlType, and that same choice fixes the record kind id. The
 * buffer goes to WriteObject along with the control's UniId, the parent form's UniId and the
 * control's index in ParentForm.ControlList. For grids, each column then becomes its own record
 * parented to the control. ParentForm must be set before the call, and for drawing views the call
 * also refreshes DrawViewJsonEnv.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TelvoTra.Infrastructure;
using TelvoTra.Infrastructure.Notifications;

namespace SyvaRel
{
    public partial class FormInfo : RollbackableModel, IUniObject
    {
        public partial class UniControl : RollbackableModel
        {
            #region binaryserialize
            /// <summary>バイナリフォーマットで出力する</summary>
            public void BinarySerialize(Stream stream)
            {
                // Properties are collected in this temporary buffer instead of being written
                // straight to the output stream, because the record kind passed to WriteObject is
                // only settled by the ControlType branches further down. The id starts as
                // UNIJID.CONTROL and is overwritten per kind. Once the properties are buffered,
                // WriteObject receives the kind, ids, order and buffer in one call. The using
                // block disposes the buffer after that call returns, so WriteObject must have
                // consumed its contents by then. Grid column records are written only after this
                // block closes. Each control's record therefore always comes before the records of
                // its own columns.
                using (MemoryStream temp = new MemoryStream())
                {
                    // ID
                    UNIJID unijid = UNIJID.CONTROL;

                    // 識別名出力
                    temp.WriteProperty(UNIJID.CONTROL_NAME, Name);

                    // 外部埋め込みする値を文字列形式で（String型）
                    temp.WriteProperty(UNIJID.CONTROL_EXCEL_EMBEDDED_VALUE, ExcelembValue);

                    // コントロールの種類（Byte型）
                    temp.WriteProperty(UNIJID.CONTROL_TYPE, ControlTypeShort);

                    // 使用可にするかどうかの指定（Boolean型）
                    temp.WriteProperty(UNIJID.CONTROL_ENABLED, ControlFlagEnabled);

                    // 表示にするかどうかの指定（Boolean型）
                    temp.WriteProperty(UNIJID.CONTROL_VISIBLE, ControlFlagVisible);

                    // 必須入力にするかどうかの指定（Boolean型）
                    temp.WriteProperty(UNIJID.CONTROL_REQUIRED, ControlFlagRequired);

                    // 複数行入力にするかどうかの指定（Boolean型）
                    temp.WriteProperty(UNIJID.CONTROL_MULTILINE, ControlFlagMultiline);

                    // 端で折り返して改行するかどうかの指定（Boolean型）
                    temp.WriteProperty(UNIJID.CONTROL_WRAPPING, ControlFlagWrapping);

                    // 省略記号表示の指定
                    temp.WriteProperty(UNIJID.CONTROL_ELLIPSIS, Ellipsis);

                    // コントロール親要素のIDを配置していく（UNIJIDの配列型）
                    temp.WriteProperty(UNIJID.CONTROL_LAYOUT_ID_LIST, GetControlLayoutIdBytes());

                    // 境界線の指定
                    temp.WriteProperty(UNIJID.CONTROL_BOUND, Bound);

                    // 描画リソース
                    temp.WriteProperty(UNIJID.CONTROL_DRAW_RESOURCE, DrawResource);

                    // コンテンツ
                    if (RelationDataType == 0 && ControlType != CONTROL_TYPE.SLIDER)
                    {
                        // Content is written only for unlinked text, where RelationDataType is 0,
                        // and never for sliders. Sliders write CONTROL_CONTENT themselves from
                        // SliderInitial in their own branch, so excluding them keeps that property
                        // from appearing twice. Line endings are reduced to "\n", and "\r\n" must
                        // be replaced first. Trace "a\r\nb\rc": the first Replace gives "a\nb\rc"
                        // and the second gives "a\nb\nc". With the order reversed, "\r\n" would
                        // become "\n\n" and add an empty line. DisplayRelationText must not be
                        // null on this path, because Replace is called on it.
                        temp.WriteProperty(UNIJID.CONTROL_CONTENT, DisplayRelationText.Replace("\r\n", "\n").Replace("\r", "\n"));
                    }

                    // フォーマット文字列
                    temp.WriteProperty(UNIJID.CONTROL_FORMAT_TEXT, FormatText);

                    // データ種別（リレーションデータ種別）
                    temp.WriteProperty(UNIJID.CONTROL_DATALINK_TYPE, RelationDataType == 0 ? (byte)0 : (byte)1);

                    // データウェア連携ソース（テーブルID）
                    temp.WriteProperty(UNIJID.CONTROL_TABLE_ID, DisplayRelationTableId);

                    // データウェア連携ソース（フィールドID）
                    temp.WriteProperty(UNIJID.CONTROL_FIELD_ID, DisplayRelationFieldId);

                    // メソッド（メソッド）
                    temp.WriteProperty(UNIJID.CONTROL_METHOD_ID, MethodId);

                    // 長押しメソッド（メソッド）
                    temp.WriteProperty(UNIJID.CONTROL_LONGPRESS_METHOD_ID, LongPressMethodId);

                    // ダウンタイミングメソッド（メソッド）
                    temp.WriteProperty(UNIJID.CONTROL_DOWNTIMING_METHOD_ID, DownTimingMethodId);

                    // Exactly one branch of this chain runs, matching ControlType, and it sets the
                    // record kind and appends that kind's extra properties after the common ones.
                    // If no branch matches, the kind stays UNIJID.CONTROL and only the common
                    // properties are written. Within each branch, the write order is the order the
                    // properties appear in the buffer. Check and radio write the same label
                    // properties, and radio adds its group name before the true and false values.
                    // The calendar kinds write overlapping but different subsets. Text, check and
                    // radio call ParentForm.GetFilterText, so they depend on the parent form here
                    // as well.
                    if (ControlType == CONTROL_TYPE.BUTTON)
                    {
                        // ボタン
                        unijid = UNIJID.CONTROL_BUTTON;

                        // ボタンの種類
                        temp.WriteProperty(UNIJID.CONTROL_BUTTON_TYPE, ButtonType);

                        // 開く画面（画面）
                        temp.WriteProperty(UNIJID.CONTROL_BUTTON_NEXT_FORM_ID, NextFormId);
                    }
                    else if (ControlType == CONTROL_TYPE.LABEL)
                    {
                        // ラベル
                        unijid = UNIJID.CONTROL_LABEL;

                        // ラベルは追加情報無し
                    }
                    else if (ControlType == CONTROL_TYPE.GRID)
                    {
                        // グリッド
                        unijid = UNIJID.CONTROL_GRID;

                        // 列ヘッダ利用の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_GRID_COL_HEADER, GridColHeader);

                        // 行ヘッダ利用の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_GRID_ROW_HEADER, GridRowHeader);

                        // 行選択ありの指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_GRID_ROW_SELECT, GridRowSelect);

                        // 合計行の表示の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_GRID_SHOW_ROW_COUNT, GridRowCount);

                        // 合計行の表示の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_GRID_SHOW_ROW_COUNT_DOUBLE, GridRowCountD);

                        // グリッド列
                        if (GridColumns != null)
                        {
                            // グリッド列格納用のUNIID配列作成
                            byte[] columnArray = new byte[GridColumns.Count * 8];

                            // グリッド列設定
                            for (int i = 0; i < GridColumns.Count; i++)
                            {
                                // The column id list packs each column's ColumnId into a fixed
                                // 8-byte slot at offset i * 8, and the array is sized Count * 8 to
                                // match. For example, three columns give a 24-byte array, and the
                                // third column's id occupies bytes 16 to 23. BitConverter.GetBytes
                                // emits the value in the machine's byte order, as reported by
                                // BitConverter.IsLittleEndian. The slots therefore follow that
                                // order rather than a fixed one. CopyTo writes into the slot in
                                // place. The list order is GridColumns order, which is also the
                                // order used for the per-column records written after the control.
                                BitConverter.GetBytes(GridColumns[i].ColumnId).CopyTo(columnArray, i * 8);
                            }
                            // The packed list is written only when GridColumns is not null. An
                            // empty list still produces a zero-length array, and that array is
                            // still written. When GridColumns is null, this property is left out
                            // and no column records follow, because the loop after the control
                            // record checks the same condition. The ids in this list are the same
                            // ColumnId values later passed as object ids to WriteObject for each
                            // column. That lets the control record refer to its column records by
                            // id and by position.
                            temp.WriteProperty(UNIJID.CONTROL_GRID_COLUMN_ID_LIST, columnArray);
                        }

                    }
                    else if (ControlType == CONTROL_TYPE.TEXT)
                    {
                        // テキスト
                        unijid = UNIJID.CONTROL_TEXT;

                        // プレースホルダーテキスト
                        temp.WriteProperty(UNIJID.CONTROL_PLACE_HOLDER_TEXT, PlaceHolderText);

                        // プレースホルダーデータ種別
                        temp.WriteProperty(UNIJID.CONTROL_PLACE_HOLDER_DATA_TYPE, PlaceHolderDataType == 0 ? (byte)0 : (byte)1);

                        // プレースホルダーデータウェア連携ソース（テーブルID）
                        temp.WriteProperty(UNIJID.CONTROL_PLACE_HOLDER_TABLE_ID, PlaceHolderTableId);

                        // プレースホルダーデータウェア連携ソース（列ID）
                        temp.WriteProperty(UNIJID.CONTROL_PLACE_HOLDER_FIELD_ID, PlaceHolderFieldId);

                        // テーブル抽出条件
                        temp.WriteProperty(UNIJID.CONTROL_PLACE_HOLDER_TABLE_FILTER, ParentForm.GetFilterText(PlaceHolderTableId, PlaceHolderTableFilterType, PlaceHolderTableFilter, PlaceHolderTableFilterColumns));

                        // テキスト入力タイプ
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_INPUT_TYPE, TextInputTypeByte);

                        // 入力最大長
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_MAX_LENGTH, TextMaxLength);

                        // 入力最大長の単位
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_MAX_LENGTH_UNIT, (byte)TextMaxLengthUnit);

                        // パスワード設定
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_PASSWORD, TextPassword);

                        // 単位換算ポップアップの指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_POPUP, TextPopup);

                        // Android固定フォント利用の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_USE_SYSTEM_FONT_ANDROID, UseSystemFontAndroid);

                        // iOS固定フォント利用の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_USE_SYSTEM_FONT_IOS, UseSystemFontiOS);

                        // Windows固定フォント利用の指定（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_USE_SYSTEM_FONT_WINDOWS, UseSystemFontWindows);

                        // 単位（String型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_SUFFIX, GetSuffix());

                        // 単位換算オプション（Byte型）
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_SUFFIX_OPTION, (Byte)TextSuffixOption);

                        // 単位自動検出メソッドID
                        temp.WriteProperty(UNIJID.CONTROL_TEXT_DETECT_SUFFIX_METHOD_ID, TextDetectSuffixMethodId);
                    }
                    else if (ControlType == CONTROL_TYPE.CHECK)
                    {
                        // チェック
                        unijid = UNIJID.CONTROL_CHECK;

                        // ラベルテキスト（String型）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TEXT, LabelText);

                        // ラベルデータ種別（INT型）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_DATA_TYPE, LabelDataType == 0 ? (byte)0 : (byte)1);

                        // ラベルデータウェア連携ソース（テーブルID）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TABLE_ID, LabelTableId);

                        // ラベルデータウェア連携ソース（フィールドID）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_FIELD_ID, LabelFieldId);

                        // ラベル（テーブル抽出条件）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TABLE_FILTER, ParentForm.GetFilterText(LabelTableId, LabelTableFilterType, LabelTableFilter, LabelTableFilterColumns));

                        // ボタン真値時の文字列のデータ（String型）
                        temp.WriteProperty(UNIJID.CONTROL_CHECK_TRUE_VALUE, CheckTrueValue);

                        // ボタン偽値時の文字列のデータ（String型）
                        temp.WriteProperty(UNIJID.CONTROL_CHECK_FALSE_VALUE, CheckFalseValue);
                    }
                    else if (ControlType == CONTROL_TYPE.RADIO)
                    {
                        // ラジオ
                        unijid = UNIJID.CONTROL_RADIO;

                        // ラベルテキスト（String型）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TEXT, LabelText);

                        // ラベルデータ種別（INT型）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_DATA_TYPE, LabelDataType == 0 ? (byte)0 : (byte)1);

                        // ラベルデータウェア連携ソース（テーブルID）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TABLE_ID, LabelTableId);

                        // ラベルデータウェア連携ソース（フィールドID）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_FIELD_ID, LabelFieldId);

                        // ラベル（テーブル抽出条件）
                        temp.WriteProperty(UNIJID.CONTROL_LABEL_TABLE_FILTER, ParentForm.GetFilterText(LabelTableId, LabelTableFilterType, LabelTableFilter, LabelTableFilterColumns));

                        // ラジオグループ（String型）
                        temp.WriteProperty(UNIJID.CONTROL_RADIO_GROUP, RadioGroupName);

                        // ボタン真値時の文字列のデータ（String型）
                        temp.WriteProperty(UNIJID.CONTROL_CHECK_TRUE_VALUE, CheckTrueValue);

                        // ボタン偽値時の文字列のデータ（String型）
                        temp.WriteProperty(UNIJID.CONTROL_CHECK_FALSE_VALUE, CheckFalseValue);
                    }
                    else if (ControlType == CONTROL_TYPE.SLIDER)
                    {
                        // スライダー
                        unijid = UNIJID.CONTROL_SLIDER;

                        // 初期値
                        temp.WriteProperty(UNIJID.CONTROL_CONTENT, SliderInitial.ToString());

                        // スライダー型
                        temp.WriteProperty(UNIJID.CONTROL_SLIDER_TYPE, SliderType);

                        // 最小値
                        temp.WriteProperty(UNIJID.CONTROL_SLIDER_MIN, SliderMin);

                        // 最大値
                        temp.WriteProperty(UNIJID.CONTROL_SLIDER_MAX, SliderMax);

                        // メモリ数
                        temp.WriteProperty(UNIJID.CONTROL_SLIDER_QUANTITY, SliderQuantity);
                    }
                    else if (ControlType == CONTROL_TYPE.COMBO)
                    {
                        // コンボボックス
                        unijid = UNIJID.CONTROL_COMBO;

                        // テーブル連携(Bool)
                        temp.WriteProperty(UNIJID.CONTROL_COMBO_RELATION_TABLE, IsComboRelationTable);

                        // ブランク行利用(Bool)
                        temp.WriteProperty(UNIJID.CONTROL_COMBO_BLANK_LINE, ComboTopBlankLine);

                        // 行数(INT)
                        temp.WriteProperty(UNIJID.CONTROL_COMBO_ROW_COUNT, ComboRowCount);

                        // IsComboRelationTable has already been written, so a reader can tell
                        // which of the two property sets follows. Only one set is ever written. An
                        // unlinked combo writes its list text, with line endings reduced to "\n"
                        // in the same order as the content text, "\r\n" before "\r".
                        // ComboRelationText must therefore not be null on that path. A
                        // table-linked combo instead writes three ids: the table, the key field
                        // and the value field. The text list is then left out entirely.
                        if (!IsComboRelationTable)
                        {
                            // 表示文字列(String)
                            temp.WriteProperty(UNIJID.CONTROL_COMBO_LIST_TEXT, ComboRelationText.Replace("\r\n", "\n").Replace("\r", "\n"));
                        }
                        else
                        {
                            // テーブルID(Guid)
                            temp.WriteProperty(UNIJID.CONTROL_COMBO_LIST_TABLE_ID, ComboRelationTableId);

                            // キー列ID(Guid)
                            temp.WriteProperty(UNIJID.CONTROL_COMBO_LIST_KEY_FIELD_ID, ComboRelationKeyId);

                            // 値列ID(Guid)
                            temp.WriteProperty(UNIJID.CONTROL_COMBO_LIST_VALUE_FIELD_ID, ComboRelationValueId);
                        }
                    }
                    else if (ControlType == CONTROL_TYPE.CALENDAR_MONTH)
                    {
                        // スケジュールカレンダー（月）
                        unijid = UNIJID.CONTROL_CALENDAR_MONTH;

                        // 開始日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FROM_FIELD_ID, CalendarRelationFromFieldId);

                        // 終了日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TO_FIELD_ID, CalendarRelationToFieldId);

                        // テキストフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TEXT_FIELD_ID, CalendarRelationTextFieldId);

                        // 曜日数
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_NUMBER, CalendarDayOfWeekNumber);

                        // ヘッダー表示形式
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_HEADER_FORMAT, CalendarHeaderFormat);

                        // 当日の強調表示
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FILL_CURRENTDATE, CalendarFillCurrentDate);

                        // 曜日の表示方法
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_DISPLAY, CalendarDayOfWeekDisplay);

                        // セル色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLCOLOR_FIELD_ID, CalendarRelationCellColorFieldId);

                        // セル内フォント面色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID, CalendarRelationCellFontColorFieldId);

                        // アイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ICON_FIELD_ID, CalendarRelationIconFieldId);

                        // 色VWテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_COLOR_TABLE_ID, CalendarRelationColorTableId);

                        // 色開始フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID, CalendarRelationConditionFromFieldId);

                        // 色終了フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_TO_FIELD_ID, CalendarRelationConditionToFieldId);

                        // 色条件フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITIONS_FIELD_ID, CalendarRelationConditionsFieldId);

                        // 色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_COLOR_FIELD_ID, CalendarRelationConditionColorFieldId);

                        // 色文字フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID, CalendarRelationConditionCharacterFieldId);

                        // 追加表記フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CONTENT_FIELD_ID, CalendarRelationConditionContentFieldId);

                        // 追加表記文字色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CONTENT_FONT_COLOR_FIELD_ID, CalendarRelationConditionContentFontColorFieldId);

                        // ontheday呼び出しメソッドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ONDRAW_METHOD_ID, CalendarOnDrawMethodId);

                    }
                    else if (ControlType == CONTROL_TYPE.CALENDAR_WEEK)
                    {
                        // スケジュールカレンダー（週（時間無し））
                        unijid = UNIJID.CONTROL_CALENDAR_WEEK;

                        // 開始日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FROM_FIELD_ID, CalendarRelationFromFieldId);

                        // 終了日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TO_FIELD_ID, CalendarRelationToFieldId);

                        // テキストフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TEXT_FIELD_ID, CalendarRelationTextFieldId);

                        // 曜日数
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_NUMBER, CalendarDayOfWeekNumber);

                        // ヘッダー表示形式
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_HEADER_FORMAT, CalendarHeaderFormat);

                        // 当日の強調表示
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FILL_CURRENTDATE, CalendarFillCurrentDate);

                        // 曜日の表示方法
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_DISPLAY, CalendarDayOfWeekDisplay);

                        // セル色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLCOLOR_FIELD_ID, CalendarRelationCellColorFieldId);

                        // セル内フォント面色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID, CalendarRelationCellFontColorFieldId);

                        // 終日タスクフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ALLDAYTASK_FIELD_ID, CalendarRelationAllDayTaskFieldId);

                        // アイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ICON_FIELD_ID, CalendarRelationIconFieldId);

                        // 開始時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_STARTTIME, CalendarCoreStartTime);

                        // 終了時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_ENDTIME, CalendarCoreEndTime);

                        // 時刻表示位置
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TIME_POSITION, CalendarTimePosition);

                        // 色VWテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_COLOR_TABLE_ID, CalendarRelationColorTableId);

                        // 色開始フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID, CalendarRelationConditionFromFieldId);

                        // 色終了フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_TO_FIELD_ID, CalendarRelationConditionToFieldId);

                        // 色条件フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITIONS_FIELD_ID, CalendarRelationConditionsFieldId);

                        // 色文字フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID, CalendarRelationConditionCharacterFieldId);

                        // ontheday呼び出しメソッドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ONDRAW_METHOD_ID, CalendarOnDrawMethodId);

                    }
                    else if (ControlType == CONTROL_TYPE.CALENDAR_WEEK2)
                    {
                        // スケジュールカレンダー（週（時間あり））
                        unijid = UNIJID.CONTROL_CALENDAR_WEEK2;

                        // 開始日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FROM_FIELD_ID, CalendarRelationFromFieldId);

                        // 終了日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TO_FIELD_ID, CalendarRelationToFieldId);

                        // テキストフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TEXT_FIELD_ID, CalendarRelationTextFieldId);

                        // 曜日数
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_NUMBER, CalendarDayOfWeekNumber);

                        // ヘッダー表示形式
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_HEADER_FORMAT, CalendarHeaderFormat);

                        // 当日の強調表示
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FILL_CURRENTDATE, CalendarFillCurrentDate);

                        // 曜日の表示方法
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_DISPLAY, CalendarDayOfWeekDisplay);

                        // セル色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLCOLOR_FIELD_ID, CalendarRelationCellColorFieldId);

                        // セル内フォント面色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID, CalendarRelationCellFontColorFieldId);

                        // 終日タスクフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ALLDAYTASK_FIELD_ID, CalendarRelationAllDayTaskFieldId);

                        // アイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ICON_FIELD_ID, CalendarRelationIconFieldId);

                        // 色VWテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_COLOR_TABLE_ID, CalendarRelationColorTableId);

                        // 色開始フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID, CalendarRelationConditionFromFieldId);

                        // 色終了フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_TO_FIELD_ID, CalendarRelationConditionToFieldId);

                        // 色条件フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITIONS_FIELD_ID, CalendarRelationConditionsFieldId);

                        // 色文字フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID, CalendarRelationConditionCharacterFieldId);

                        // ontheday呼び出しメソッドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ONDRAW_METHOD_ID, CalendarOnDrawMethodId);
                    }
                    else if (ControlType == CONTROL_TYPE.CALENDAR_DAY)
                    {
                        // スケジュールカレンダー（日）
                        unijid = UNIJID.CONTROL_CALENDAR_DAY;

                        // 開始日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FROM_FIELD_ID, CalendarRelationFromFieldId);

                        // 終了日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TO_FIELD_ID, CalendarRelationToFieldId);

                        // テキストフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TEXT_FIELD_ID, CalendarRelationTextFieldId);

                        // ヘッダー表示形式
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_HEADER_FORMAT, CalendarHeaderFormat);

                        // 曜日の表示方法
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_DISPLAY, CalendarDayOfWeekDisplay);

                        // セル色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLCOLOR_FIELD_ID, CalendarRelationCellColorFieldId);

                        // セル内フォント面色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID, CalendarRelationCellFontColorFieldId);

                        // 終日タスクフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ALLDAYTASK_FIELD_ID, CalendarRelationAllDayTaskFieldId);

                        // アイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ICON_FIELD_ID, CalendarRelationIconFieldId);

                        // セルアイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLICON_FIELD_ID, CalendarRelationCellIconFieldId);

                        // グループIDフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_GROUPID_FIELD_ID, CalendarRelationGroupIDFieldId);

                        // グループ表示名
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_GROUPLIST_TEXT, CalendarGroupListText.Replace("\r\n", "\n").Replace("\r", "\n"));

                        // 開始時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_STARTTIME, CalendarCoreStartTime);

                        // 終了時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_ENDTIME, CalendarCoreEndTime);

                        // 時刻表示位置
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TIME_POSITION, CalendarTimePosition);

                        // 色VWテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_COLOR_TABLE_ID, CalendarRelationColorTableId);

                        // 色開始フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID, CalendarRelationConditionFromFieldId);

                        // 色終了フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_TO_FIELD_ID, CalendarRelationConditionToFieldId);

                        // 色条件フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITIONS_FIELD_ID, CalendarRelationConditionsFieldId);

                        // 色文字フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID, CalendarRelationConditionCharacterFieldId);

                        // ontheday呼び出しメソッドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ONDRAW_METHOD_ID, CalendarOnDrawMethodId);
                    }
                    else if (ControlType == CONTROL_TYPE.CALENDAR_RESERVE)
                    {
                        // スケジュールカレンダー（リソース予約）
                        unijid = UNIJID.CONTROL_CALENDAR_RESERVE;

                        // 開始日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_FROM_FIELD_ID, CalendarRelationFromFieldId);

                        // 終了日フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TO_FIELD_ID, CalendarRelationToFieldId);

                        // テキストフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TEXT_FIELD_ID, CalendarRelationTextFieldId);

                        // ヘッダー表示形式
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_HEADER_FORMAT, CalendarHeaderFormat);

                        // 曜日の表示方法
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_DAYOFWEEK_DISPLAY, CalendarDayOfWeekDisplay);

                        // セル色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELLCOLOR_FIELD_ID, CalendarRelationCellColorFieldId);

                        // セル内フォント面色フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CELL_FONT_COLOR_FIELD_ID, CalendarRelationCellFontColorFieldId);

                        // アイコンフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ICON_FIELD_ID, CalendarRelationIconFieldId);

                        // 開始時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_STARTTIME, CalendarCoreStartTime);

                        // 終了時間
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CORE_ENDTIME, CalendarCoreEndTime);

                        // 時刻表示位置
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_TIME_POSITION, CalendarTimePosition);

                        // 色VWテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_COLOR_TABLE_ID, CalendarRelationColorTableId);

                        // 色開始フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_FROM_FIELD_ID, CalendarRelationConditionFromFieldId);

                        // 色終了フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_TO_FIELD_ID, CalendarRelationConditionToFieldId);

                        // 色条件フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITIONS_FIELD_ID, CalendarRelationConditionsFieldId);

                        // 色文字フィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_CONDITION_CHARACTER_FIELD_ID, CalendarRelationConditionCharacterFieldId);

                        // ontheday呼び出しメソッドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_ONDRAW_METHOD_ID, CalendarOnDrawMethodId);

                        // 表示列数
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_RESERVE_COLUMN_NUMBER, CalendarReserveColumnNumber);

                        // ヘッダーフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_RESERVE_HEADER_FIELD_ID, CalendarRelationHeaderFieldId);

                        // ヘッダー高さ
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_RESERVE_HEADER_HEIGHT, CalendarReserveHeaderHeight);

                        // ヘッダー見出しテーブルID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_RESERVE_HEADER_WORDING_TABLE_ID, CalendarReserveHeaderWordingTableId);

                        // ヘッダー見出しフィールドID
                        temp.WriteProperty(UNIJID.CONTROL_CALENDAR_RESERVE_HEADER_WORDING_FIELD_ID, CalendarReserveHeaderWordingFieldId);
                    }
                    else if (ControlType == CONTROL_TYPE.SUBFORM)
                    {
                        // サブフォーム
                        unijid = UNIJID.CONTROL_SUBFORM;

                        // 表示画面（画面）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_SUBFORM_ID, NextFormId);

                        // ヘッダー（画面）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_HEADER_ID, SubFormHeaderId);

                        // フッター（画面）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_FOOTER_ID, SubFormFooterId);

                        // 形式（年月表示形式）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_LISTMODE, SubFormListMode);

                        // 最小スケール（DOUBLE型）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_MIN_SCALE, SubFormMinScale);

                        // 最大スケール（DOUBLE型）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_MAX_SCALE, SubFormMaxScale);

                        // スワイプ下メソッド（メソッド）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_SWIPE_DOWN_METHOD_ID, SwipeDownMethodId);

                        // スワイプ上メソッド（メソッド）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_SWIPE_UP_METHOD_ID, SwipeUpMethodId);

                        // 感度（感度）
                        temp.WriteProperty(UNIJID.CONTROL_SUBFORM_SWIPE_ACTION_SENSITIVITY, SubFormSwipeSensitivity);
                    }
                    else if (ControlType == CONTROL_TYPE.WEBVIEW)
                    {
                        // WEBビュー
                        unijid = UNIJID.CONTROL_WEBVIEW;

                        // ズーム操作（Bool型）
                        temp.WriteProperty(UNIJID.CONTROL_WEBVIEW_ZOOM, WebViewZoom);

                        // 外部ブラウザのリンク指定
                        temp.WriteProperty(UNIJID.CONTROL_WEBVIEW_LINK_EXBROWSER, WebViewLinkExternalBrowser);
                    }
                    else if (ControlType == CONTROL_TYPE.DRAWVIEW)
                    {
                        // ビューワ（BYTE型）
                        unijid = UNIJID.CONTROL_DRAWVIEW;

                        // 種別（0：新規　1：編集）
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_TYPE, (byte)DrawViewType);

                        // 背景画像フィールドのIDを格納する（テーブルビューより取得される以外のデータソースを利用しない）
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_BACK_IMAGE, DrawViewBackImage);

                        // ビューワの操作で利用するアイコンのファイル名を指定する
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_MARKER, DrawViewMarker);

                        // ビューワの操作で利用するアイコンのファイル名を指定する
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_PALETTE, DrawViewPalette);

                        // 指定値以下の場合は同じ点として出力対象から外す
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_PEN_SIZE, DrawViewPenSize);

                        // 個々まで書いたら線を足すかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_SHORT, DrawViewShort);

                        // 制御ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_HIDE, DrawViewHide);

                        // 操作ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_FINGER, DrawViewFinger);

                        // 操作ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_PEN, DrawViewPen);

                        // 操作ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_GRAB, DrawViewGrab);

                        // 操作ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_ZOOM, DrawViewZoom);

                        // 操作ボタンを非表示にするかどうかの指定
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_TRASH, DrawViewTrash);

                        // 簡易形式
                        DrawViewJsonEnv = jsonEnvFromUniControl();

                        // 簡易形式
                        temp.WriteProperty(UNIJID.CONTROL_DRAWVIEW_JSON_ENV, DrawViewJsonEnv);
                    }

                    // 要素追加する
                    stream.WriteObject(unijid, UniId, ParentForm.UniId, ParentForm.ControlList.IndexOf(this), temp);
                }

                // グリッド列の処理を追加
                if (ControlType == CONTROL_TYPE.GRID && GridColumns != null)
                {
                    // Column records are emitted only after the control's own record has been
                    // written and its buffer disposed. Each column is written as a separate object
                    // whose parent id is this control's UniId. The order counter starts at 0 and
                    // fills the same argument slot where the control itself passed its index in
                    // ParentForm.ControlList. The order value of a column is therefore its
                    // position among the control's columns.
                    int order = 0;
                    // Each entry in GridColumns yields one CONTROL_GRID_COLUMN record. The record
                    // carries four properties: field id, width, text alignment and format text. It
                    // is keyed by the column's ColumnId, and that is the same id packed into the
                    // id list at index order * 8. The loop visits columns in list order, so record
                    // order, order values and id-list slots all line up. For example, the second
                    // column is written second with order 1, and its id sits at bytes 8 to 15 of
                    // the list.
                    foreach (GridColumn column in GridColumns)
                    {
                        // A fresh buffer is created for each column so that properties from one
                        // column never carry over into the next column's record. Every record
                        // holds exactly the four writes below, in the same order. As with the
                        // control record, WriteObject must consume the buffer before the using
                        // block disposes it at the end of the iteration.
                        using (MemoryStream colStream = new MemoryStream())
                        {
                            // グリッド列フィールドID
                            colStream.WriteProperty(UNIJID.CONTROL_GRID_COLUMN_FIELD_ID, column.FieldId);
                            // グリッド列幅
                            colStream.WriteProperty(UNIJID.CONTROL_GRID_COLUMN_WIDTH, column.Width);
                            // グリッド列テキスト揃え
                            colStream.WriteProperty(UNIJID.CONTROL_GRID_COLUMN_TEXT_ALIGN, column.TextAlign);
                            // グリッド列フォーマット文字列
                            colStream.WriteProperty(UNIJID.CONTROL_GRID_COLUMN_FORMAT_TEXT, column.FormatText);
                            // グリッド列要素追加する
                            stream.WriteObject(UNIJID.CONTROL_GRID_COLUMN, column.ColumnId, UniId, order, colStream);
                        }
                        // The counter advances once per column, after that column's record has
                        // been written. The first column is written with order 0, and the counter
                        // then reaches GridColumns.Count when the loop ends. For example, with
                        // three columns the records carry orders 0, 1 and 2.
                        order++;
                    }

                }
            }
            #endregion
        }
    }
}
