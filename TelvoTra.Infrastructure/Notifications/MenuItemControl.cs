namespace TelvoTra.Infrastructure.Notifications
{
    /// <summary>
    /// Account for menu items of the view end,and control enabled state of menu items.
    /// </summary>
    public class MenuItemControl
    {
        /// <summary>
        /// True is to make desgin view of menu item enabled, false is not to make it enabled.
        /// </summary>
        public bool IsDesignerViewEnable { get; set; }

        /// <summary>
        /// True is to make transition view of menu item enabled, false is not to make it enabled.
        /// </summary>
        public bool IsTransitionViewEnable { get; set; }

        /// <summary>
        /// True is to make business view of menu item enabled, false is not to make it enabled.
        /// </summary>
        public bool IsBusinessViewEnable { get; set; }

        /// <summary>
        /// True is to make debug view of menu item enabled, false is not to make it enabled.
        /// </summary>
        public bool IsDebugViewEnable { get; set; }

        /// <summary>
        /// True:make creating a flow menu item enabled.False:illegal because the status of the menu item enabled unchange.
        /// </summary>
        public bool IsNewProject { get; set; }

        /// <summary>
        /// True:make opening a flow menu item enabled.False:incorrect because the status of the menu item enabled unchange.
        /// </summary>
        public bool IsOpenProject { get; set; }

        /// <summary>
        /// True:make menu items to load business enabled,False:make the menu items load business unable,also make open view unable.
        /// </summary>
        public bool IsProjectOpened { get; set; }

        /// <summary>
        /// True:make the menu item to close the window enabled.False:make it unable.
        /// </summary>
        public bool IsCloseWindowEnable { get; set; }
    }
}
