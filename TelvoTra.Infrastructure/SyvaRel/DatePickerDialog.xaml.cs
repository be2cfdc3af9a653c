/*
 * Shows a modal dialog for picking a date, a time, or both, and copies the picked values back
 * through the ref parameters. ShowDialog chooses the visible panels from the input type, fills
 * them from the passed values or the current local time, and writes values back only when the
 * dialog closes with OK. The clear button sets a flag that turns the result into null, so callers
 * get true for OK, false for cancel or any other close, and null for clear.
 */
using System;
using System.Windows;

namespace SyvaRel
{
	/// <summary>
	/// DatePickerDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class DatePickerDialog : UniDialog
	{
		/// <summary>
		/// Set only by the clear button; ShowDialog reads it after the dialog has closed.
		/// </summary>
		private bool mCleared = false;

		/// <summary>
		/// Time parts are copied in and read back through these properties; the constructor makes
		/// the dialog its own DataContext so the markup can bind to them.
		/// </summary>
		public int Hour { get; set; }
		public int Minute { get; set; }
		public int Second { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private DatePickerDialog()
		{
			InitializeComponent();
			DataContext = this;
		}

		public static bool? ShowDialog(string comment, ref int year, ref int month, ref int day, ref int hour, ref int minute, ref int second, TEXT_INPUT_TYPE inputType, bool clearVisible)
		{
			// flag
			bool dateFlag = (inputType == TEXT_INPUT_TYPE.DATETIME || inputType == TEXT_INPUT_TYPE.DATE);
			bool timeFlag = (inputType == TEXT_INPUT_TYPE.DATETIME || inputType == TEXT_INPUT_TYPE.TIME);

			// ダイアログボックスの作成
			var dialog = new DatePickerDialog();
			
			// visibility
			dialog.datePicker.Visibility = dateFlag ? Visibility.Visible : Visibility.Collapsed;
			dialog.timePanel.Visibility = timeFlag ? Visibility.Visible : Visibility.Collapsed;
			dialog.clearButton.Visibility = clearVisible ? Visibility.Visible : Visibility.Collapsed;

			// comment
			dialog.comment.Text = comment;

			// value setting
			var now = DateTime.UtcNow.ToLocalTime();
			if (dateFlag)
			{
				// A zero month or day means no value and falls back to now; otherwise new DateTime
				// throws for an out-of-range year, month or day.
				if (month != 0 && day != 0)
				{
					dialog.datePicker.SelectedDate = new DateTime(year, month, day);
				}
				else
				{
					dialog.datePicker.SelectedDate = now;
				}
			}
			if (timeFlag)
			{
				// Uses the same month and day test, so a time-only call with month 0 ignores the
				// passed hour, minute and second and shows the current time.
				if (month != 0 && day != 0)
				{
					dialog.Hour = hour;
					dialog.Minute = minute;
					dialog.Second = second;
				}
				else
				{
					dialog.Hour = now.Hour;
					dialog.Minute = now.Minute;
					dialog.Second = now.Second;
				}
			}
			
			// show
			var result = dialog.ShowDialog();
			if (result == true)
			{
				if (dateFlag && dialog.datePicker.SelectedDate.HasValue)
				{
					var ret = dialog.datePicker.SelectedDate.Value;
					year = ret.Year;
					month = ret.Month;
					day = ret.Day;
				}
				else
				{
					// Reached also when the date picker was hidden or left empty.
					year = 1970;
					month = 1;
					day = 1;
				}
				if (timeFlag)
				{
					hour = dialog.Hour;
					minute = dialog.Minute;
					second = dialog.Second;
				}
				else
				{
					hour = 0;
					minute = 0;
					second = 0;
				}
			}

			// Clear closes with DialogResult false, so it skips the copy-back above and leaves
			// every ref value as passed.
			return dialog.mCleared ? null : result == true;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void clearButton_Click(object sender, RoutedEventArgs e)
		{
			mCleared = true;
			DialogResult = false;
			Close();
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
