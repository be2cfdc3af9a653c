/*
 * Shows a modal list of choices built from newline-separated text and returns the chosen index
 * through a ref parameter. ShowDialog fills the list, preselects the given index when it is in
 * range, and attaches a one-time Loaded handler that scrolls the preselected item into view and
 * focuses it. OK and clear both close with true, clear after deselecting, so the caller gets -1
 * for clear; cancel returns false and leaves the index unchanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace SyvaRel
{
	/// <summary>
	/// PickerDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class PickerDialog : UniDialog
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private PickerDialog()
		{
			InitializeComponent();
		}

		public static bool ShowDialog(string comment, string listText, bool cancelVisible, bool cancelable, bool clearVisible, ref int index)
		{
			// ダイアログボックスの作成
			var dialog = new PickerDialog();

			// 表示できるようになったら滑車の位置が変更
			// ※listBoxにSelectedIndexを予め設定しておかないと効かない
			dialog.Loaded += new RoutedEventHandler(dialog_Loaded);

			// comment
			dialog.comment.Text = comment;

			// cancel
			dialog.cancelButton.Visibility = cancelVisible ? Visibility.Visible : Visibility.Collapsed;

			// clear
			dialog.clearButton.Visibility = clearVisible ? Visibility.Visible : Visibility.Collapsed;

			// list text
			dialog.listBox.Items.Clear();
			// Each line becomes one item, so "a\nb\n" gives three items, the last one empty, and
			// "\r\n" separators leave a trailing "\r" on each item.
			foreach (string s in listText.Split('\n'))
			{
				dialog.listBox.Items.Add(s);
			}

			// selected index
			if (0 <= index && index < dialog.listBox.Items.Count)
			{
				dialog.listBox.SelectedIndex = index;
			}

			// 表示
			var result = dialog.ShowDialog();
			if (result == true)
			{
				index = dialog.listBox.SelectedIndex;
			}
			return result == true;
		}

		static void dialog_Loaded(object sender, RoutedEventArgs e)
		{
			var dialog = sender as PickerDialog;
			if (dialog.listBox.SelectedIndex >= 0)
			{
				// The visual tree is searched here, on Loaded, because the list's template parts
				// exist only once the window is shown.
				var scroll = GetScrollViewer(dialog.listBox) as ScrollViewer;
				if (scroll != null)
				{
					//選択肢が選択済みの状態で下側が切れる問題の対策
					scroll.ScrollToBottom();
				}

				dialog.listBox.ScrollIntoView(dialog.listBox.SelectedItem);

				// ContainerFromItem returns null when no container has been generated for the
				// item, and focusing is then skipped.
				var listBoxItem = dialog.listBox.ItemContainerGenerator.ContainerFromItem(dialog.listBox.SelectedItem) as ListBoxItem;
				if(listBoxItem != null)
				{
					listBoxItem.Focus();
				}
			}

			// Detaches itself so the static handler runs once for each dialog.
			dialog.Loaded -= new RoutedEventHandler(dialog_Loaded);
		}

		/// <summary>
		/// Depth-first search that returns the object itself if it is a ScrollViewer, else the
		/// first one found among its descendants, or null.
		/// </summary>
		private static DependencyObject GetScrollViewer(DependencyObject obj)
		{
			if (obj is ScrollViewer)
			{
				return obj;
			}

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);
				var result = GetScrollViewer(child);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void clearButton_Click(object sender, RoutedEventArgs e)
		{
			// Clear still reports true, so callers tell clear from cancel by the index being -1.
			listBox.SelectedIndex = -1;
			DialogResult = true;
			Close();
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
