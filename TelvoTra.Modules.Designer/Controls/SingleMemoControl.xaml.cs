using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static SyvaRel.FormInfo;

namespace TelvoTra.Modules.Designer.Controls
{
    /// <summary>
    /// One memo in the memo list: its author, its replies and how long ago the last reply was
    /// written.
    /// </summary>
    public partial class SingleMemoControl : UserControl
    {
        /// <summary>
        /// The id of the memo that an element (the reply box) belongs to.
        /// </summary>
        public static readonly DependencyProperty UniIdProperty =
            DependencyProperty.RegisterAttached("UniId", typeof(long), typeof(SingleMemoControl), new PropertyMetadata(0L));

        public static long GetUniId(DependencyObject obj) => (long)obj.GetValue(UniIdProperty);

        public static void SetUniId(DependencyObject obj, long value) => obj.SetValue(UniIdProperty, value);

        public SingleMemoControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateEditDateText(DateTimeOffset.Now);
        }

        /// <summary>
        /// Shows the time from the last reply to now: "たった今" under a minute, then minutes, hours,
        /// and the date itself from a day on. A memo without replies shows nothing.
        /// </summary>
        public void UpdateEditDateText(DateTimeOffset now)
        {
            var last = (DataContext as FlowMemo)?.FlowMemoReplyList?.LastOrDefault();
            if (last == null || last.Date == default(DateTime))
            {
                EditDateText.Text = string.Empty;
                return;
            }
            var elapsed = now - new DateTimeOffset(last.Date);
            EditDateText.Text =
                elapsed.TotalMinutes < 1 ? "たった今" :
                elapsed.TotalHours < 1 ? $"{(int)elapsed.TotalMinutes}分前" :
                elapsed.TotalDays < 1 ? $"{(int)elapsed.TotalHours}時間前" :
                last.Date.ToString("yyyy/MM/dd HH:mm");
        }
    }
}
