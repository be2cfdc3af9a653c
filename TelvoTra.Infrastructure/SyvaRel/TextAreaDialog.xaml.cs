/*
 * Multi-line text entry dialog that filters each edit through TextInputDialog.CheckInputText and
 * returns the text with CRLF breaks turned into LF. The three text composition handlers track
 * whether an IME composition is in progress, and textBox_TextChanged skips checking while it is,
 * so partly composed text is never rejected. When a check fails, the box is reset to the last
 * accepted text and the caret goes back to the position saved when composition or a paste began.
 */
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

namespace SyvaRel
{
	/// <summary>
	/// TextAreaDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class TextAreaDialog : UniDialog
	{
		/// <summary>
		/// Last text that passed the check and the value restored when an edit is rejected.
		/// </summary>
		private string mSaveText = string.Empty;
		private TEXT_INPUT_TYPE mInputType;
		private int mMaxLength;
		private MAX_LENGTH_UNIT mMaxLengthUnit;
		/// <summary>
		/// Updated only when a composition starts or when pasting.
		/// </summary>
		private int mSaveCaret = 0;
		private bool imeFlag = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private TextAreaDialog()
		{
			InitializeComponent();
			// Preview handlers run before the input reaches the text box, so imeFlag is already
			// set when TextChanged fires for composed text.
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
			// An update with empty composition text ends the IME state, so TextChanged checks
			// again.
			if (e.TextComposition.CompositionText.Length == 0)
			{
				imeFlag = false;
			}
		}
		
		/// <summary>
		/// TextAreaDialogを開く
		/// </summary>
		public static bool ShowDialog(string comment, ref string inputText, TEXT_INPUT_TYPE inputType = TEXT_INPUT_TYPE.DEFAULT, int maxLength = 0, MAX_LENGTH_UNIT maxLengthUnit = MAX_LENGTH_UNIT.CHAR, bool acceptsTab = false)
		{
			var dialog = new TextAreaDialog();
			dialog.comment.Text = comment;
			dialog.textBox.AcceptsTab = acceptsTab;
			dialog.textBox.Text = inputText;
			dialog.mInputType = inputType;
			dialog.mMaxLength = maxLength;
			dialog.mMaxLengthUnit = maxLengthUnit;

			var result = dialog.ShowDialog();
			if (result == true)
			{
				// Only the returned text is normalized; the length check measures with the same
				// replacement, so each line break counts once.
				inputText = dialog.textBox.Text.Replace("\r\n", "\n");
			}
			return result == true;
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

			// The check returns either the new text or the previous accepted text, so mSaveText
			// only ever holds accepted text.
			mSaveText = TextInputDialog.CheckInputText(textBox.Text, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
			if (textBox.Text != mSaveText)
			{
				e.Handled = true;
				textBox.Text = mSaveText;
				// Queued through the dispatcher so the caret is placed after the text box has
				// finished handling the Text assignment.
				textBox.Dispatcher.BeginInvoke(new Action(() => { textBox.Select(mSaveCaret, 0); }));
			}
		}

		/// <summary>
		/// Window_Loaded
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			textBox.Focus();
		}

		/// <summary>
		/// Paste時
		/// </summary>
		private void ExecutedTextPasteCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// Saves the caret before pasting so that a rejected paste puts it back where it was.
			mSaveCaret = textBox.CaretIndex;
			textBox.Paste();
		}
	}
}
