using System.Windows;

namespace SyvaRel
{
    /// <summary>
    /// Base of the dialogs the engine asks for while an app runs: a small fixed-size window, owned
    /// by the window that is active when it opens and centred on it.
    /// </summary>
    public class UniDialog : Window
    {
        public UniDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        Owner = window;
                    }
                }
            }
        }
    }
}
