/*
 * Text entry dialog with the same IME-aware filtering as TextAreaDialog, plus the validation both
 * text dialogs share. CheckInputText judges a whole candidate text by input type and by a length
 * limit measured in a chosen unit, returning the candidate if it passes and the previous text
 * otherwise. GetByteLength supplies that measure by encoding the text. ShowDialog returns the text
 * with its line breaks as entered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;

namespace SyvaRel
{
	/// <summary>
	/// TextInputDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class TextInputDialog : UniDialog
	{
		private string mSaveText = string.Empty;
		private TEXT_INPUT_TYPE mInputType;
		private int mMaxLength;
		private MAX_LENGTH_UNIT mMaxLengthUnit;
		private int mSaveCaret = 0;
		private bool imeFlag = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private TextInputDialog()
		{
			InitializeComponent();
			TextCompositionManager.AddPreviewTextInputHandler(textBox, OnPreviewTextInput);
			TextCompositionManager.AddPreviewTextInputStartHandler(textBox, OnPreviewTextInputStart);
			TextCompositionManager.AddPreviewTextInputUpdateHandler(textBox, OnPreviewTextInputUpdate);
		}

		/// <summary>
		/// IMEの状態管理
		/// </summary>
		private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			imeFlag = false;
		}

		/// <summary>
		/// IMEの状態管理
		/// </summary>
		private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
		{
			imeFlag = true;
			mSaveCaret = textBox.CaretIndex;
		}

		/// <summary>
		/// IMEの状態管理
		/// </summary>
		private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
		{
			if (e.TextComposition.CompositionText.Length == 0)
			{
				imeFlag = false;
			}
		}

		/// <summary>
		/// TextInputDialogを開く
		/// </summary>
		public static bool ShowDialog(string comment, ref string inputText, TEXT_INPUT_TYPE inputType = TEXT_INPUT_TYPE.DEFAULT, int maxLength = 0, MAX_LENGTH_UNIT maxLengthUnit = MAX_LENGTH_UNIT.CHAR, bool acceptsTab = false)
		{
			var dialog = new TextInputDialog();
			dialog.comment.Text = comment;
			dialog.textBox.AcceptsTab = acceptsTab;
			dialog.textBox.Text = inputText;
			dialog.mInputType = inputType;
			dialog.mMaxLength = maxLength;
			dialog.mMaxLengthUnit = maxLengthUnit;

			var result = dialog.ShowDialog();
			if (result == true)
			{
				inputText = dialog.textBox.Text;
			}
			return result == true;
		}

		/// <summary>
		/// 入力チェック
		/// </summary>
		public static string CheckInputText(string postText, string preText, TEXT_INPUT_TYPE inputType, int maxLength, MAX_LENGTH_UNIT unit)
		{
			// Null or empty text always passes, so the box can be cleared under any input type.
			if (string.IsNullOrEmpty(postText))
			{
				return postText;
			}

			// 入力タイプのチェック
			switch (inputType)
			{
				case TEXT_INPUT_TYPE.SINGLE_BYTE:
					// The UTF-8 byte count equals the char count only when every char is ASCII:
					// "abc" gives 3 and 3 and passes, while "aé" gives 2 chars but 3 bytes and is
					// rejected.
					if (postText.Length != System.Text.Encoding.UTF8.GetBytes(postText).Length)
					{
						return preText;
					}
					break;
				case TEXT_INPUT_TYPE.NUMBER:
					// A lone "-" passes so a negative number can be typed one char at a time;
					// anything else must parse as long or double, so "1e5" passes and "1-" is
					// rejected.
					if (!"-".Equals(postText))
					{
						if (!(long.TryParse(postText, out _) || double.TryParse(postText, out _)))
						{
							return preText;
						}
					}
					break;
				case TEXT_INPUT_TYPE.KATAKANA:
					// Every char must be in the Unicode Katakana block or be CR or LF, so "アイ\r\n"
					// passes and "アa" is rejected.
					if (!System.Text.RegularExpressions.Regex.IsMatch(postText, @"^[\p{IsKatakana}\r\n]+$", System.Text.RegularExpressions.RegexOptions.Singleline))
					{
						return preText;
					}
					break;
			}

			// 文字数入力チェック
			var postString = postText.Replace("\r\n", "\n");
			// A maxLength of 0 or less turns the limit off. With UTF8 and a limit of 5, "ab" plus
			// "あ" is 2 + 3 = 5 bytes and passes; adding "c" makes 6 and the previous text is kept.
			if (maxLength > 0 && GetByteLength(postString, unit) > maxLength)
			{
				return preText;
			}

			return postText;
		}

		/// <summary>
		/// 指定された単位でのサイズを取得
		/// </summary>
		/// <param name="s">対象文字列</param>
		/// <param name="unit">文字数単位</param>
		private static int GetByteLength(string s, MAX_LENGTH_UNIT unit)
		{
			if (string.IsNullOrEmpty(s))
			{
				return 0;
			}

			// CHAR and any unlisted unit fall to the default and count UTF-16 chars, so a
			// surrogate pair counts 2; UTF16 counts 2 bytes per char, so "ab" gives 4.
			switch (unit)
			{
				case MAX_LENGTH_UNIT.UTF8:
					return System.Text.Encoding.UTF8.GetBytes(s).Length;
				case MAX_LENGTH_UNIT.UTF16:
					return System.Text.Encoding.Unicode.GetBytes(s).Length;
				case MAX_LENGTH_UNIT.UTF32:
					return System.Text.Encoding.UTF32.GetBytes(s).Length;
				case MAX_LENGTH_UNIT.SJIS:
					return System.Text.Encoding.GetEncoding("shift_jis").GetBytes(s).Length;
				case MAX_LENGTH_UNIT.JIS:
					return System.Text.Encoding.GetEncoding("iso-2022-jp").GetBytes(s).Length;
				case MAX_LENGTH_UNIT.EUC:
					return System.Text.Encoding.GetEncoding("euc-jp").GetBytes(s).Length;
				default:
					return s.Length;
			}
		}

		/// <summary>
		/// 指定された単位のサイズ以内で部分文字列を取得
		/// </summary>
		/// <param name="s">対象文字列</param>
		/// <param name="byteSize">サイズ</param>
		/// <param name="unit">文字数単位</param>
		private static string GetByteSubstring(string s, int byteSize, MAX_LENGTH_UNIT unit)
		{
			var ret = s;
			// Drops one trailing char per pass until the measure fits, giving an empty string if
			// even the first char is too large.
			while (ret.Length > 0 && GetByteLength(ret, unit) > byteSize)
			{
				ret = ret.Substring(0, ret.Length - 1);
			}
			return ret;
		}

		/// <summary>
		/// OKボタンクリック
		/// </summary>
		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		/// <summary>
		/// CANCELボタンクリック
		/// </summary>
		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// テキスト変更時
		/// </summary>
		private void textBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (imeFlag)
			{
				return;
			}

			var postText = textBox.Text;
			mSaveText = CheckInputText(postText, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
			if (postText != mSaveText)
			{
				e.Handled = true;
				// Assigning Text raises TextChanged again; that pass checks the restored text,
				// which already passed, so it is accepted and nothing loops.
				textBox.Text = mSaveText;
				textBox.Dispatcher.BeginInvoke(new Action(() => { textBox.Select(mSaveCaret, 0); }));
			}
		}

		/// <summary>
		/// Window_Loaded
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Focus is set on Loaded so typing goes into the box as soon as the dialog appears.
			textBox.Focus();
		}

		/// <summary>
		/// Paste時
		/// </summary>
		private void ExecutedTextPasteCommand(object sender, ExecutedRoutedEventArgs e)
		{
			mSaveCaret = textBox.CaretIndex;
			textBox.Paste();
		}
	}
}
