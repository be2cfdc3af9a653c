using System.Windows;
using System.Windows.Controls;

namespace TelvoTra.Modules.Designer.Views
{
    /// <summary>
    /// A scroll viewer whose content keeps one viewport of room on every side, so the form can be
    /// scrolled to the middle of the view at any zoom: the content's left edge sits at
    /// ViewportWidth, and an offset of (viewport + image) / 2 centres it.
    /// </summary>
    public class ScrollViewerEx : ScrollViewer
    {
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            if ((e.ViewportWidthChange != 0 || e.ViewportHeightChange != 0) && Content is FrameworkElement content)
            {
                content.Margin = new Thickness(ViewportWidth, ViewportHeight, ViewportWidth, ViewportHeight);
            }
        }
    }
}
