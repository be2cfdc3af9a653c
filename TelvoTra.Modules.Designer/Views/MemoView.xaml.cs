/*
 * Code-behind for a memo list. A timer refreshes the edit-date text of the SingleMemoControls
 * found in the list's visual tree, with the refresh marshalled to the UI dispatcher because timer
 * callbacks arrive on a worker thread. Losing focus on a non-empty watermark box posts its text to
 * the view model as a reply to the memo carrying the same id. Selection changes scroll the chosen
 * memo into view and notify the view model. Utils climbs the visual tree to the nearest ancestor
 * of a given type, returning null if none matches.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static SyvaRel.FormInfo;
using TelvoTra.Modules.Designer.Controls;
using TelvoTra.Modules.Designer.ViewModels;
using Xceed.Wpf.Toolkit;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// MemoView.xaml の相互作用ロジック
    /// </summary>
    public partial class MemoView : UserControl
    {
        private readonly Timer timer;

        public MemoView()
        {
            InitializeComponent();
            //日付表示を10秒おきに更新する処理を登録
            timer = new Timer(10000);
            timer.Elapsed += (_, __) => {
                Dispatcher.Invoke(new Action(UpdateCreatedDateText));
            };
            timer.Start();
            // The timer runs only while the view is shown.
            Loaded += (_, __) => timer.Start();
            Unloaded += (_, __) => timer.Stop();
        }

        public void UpdateCreatedDateText()
        {
            UpdateCreatedDateText(memoList, DateTime.Now);
        }
        
        /// <summary>
        /// Depth-first walk that stops descending at each SingleMemoControl, so a memo control
        /// nested inside another memo is not updated; every other child is searched recursively.
        /// </summary>
        private void UpdateCreatedDateText(DependencyObject d, DateTimeOffset dt)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(d);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject target = VisualTreeHelper.GetChild(d, i);
                if (target is SingleMemoControl memo)
                {
                    memo.UpdateEditDateText(dt);
                }
                else if (target != null)
                {
                    UpdateCreatedDateText(target, dt);
                }
            }
        }

        private void WatermarkTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as WatermarkTextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                // The box's attached id is matched against each FlowMemo's MemoId, and count ends
                // as that memo's position in the list; for example, a match on the third item
                // passes 2 as the reply target.
                var id = SingleMemoControl.GetUniId(textBox);
                int count = 0;
                foreach (var item in memoList.Items)
                {
                    if (((FlowMemo) item).MemoId == id)
                    {
                        (this.DataContext as MemoViewModel)?.CreateNewReplyFor(count, textBox.Text);
                        // Clearing happens only after a match, so text typed against an id with no
                        // matching memo stays in the box.
                        textBox.Text = null;
                        break;
                    }
                    count++;
                }
            }
        }

        private void memoList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == memoList && memoList.SelectedIndex >= 0)
            {
                memoList.ScrollIntoView(memoList.Items[memoList.SelectedIndex]);
                (this.DataContext as MemoViewModel)?.RequestNotifySelectionChanged();
            }
        }
    }

    internal static class Utils
    {
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;
                obj = VisualTreeHelper.GetParent(obj);
            }
            return default(T);
        }
    }
}
