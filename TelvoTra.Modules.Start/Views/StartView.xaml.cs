using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TelvoTra.Modules.Start.ViewModels;

namespace TelvoTra.Modules.Start.Views
{
    /// <summary>
    /// The start page over StartViewModel; it hosts the new-project, registration and version
    /// dialogs its requests raise.
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reports the click, then opens the news page in the browser.
        /// </summary>
        private void News_Click(object sender, RoutedEventArgs e)
        {
            var url = (sender as Hyperlink)?.NavigateUri?.OriginalString;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            (DataContext as StartViewModel)?.NewsViewModel.NotifyUrlClicked(url);
            Process.Start(url);
        }
    }
}
