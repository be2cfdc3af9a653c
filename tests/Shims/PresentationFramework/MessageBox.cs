// Test helper standing in for WPF's MessageBox, which .NET on Linux lacks.
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Asterisk = 64,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    public static class MessageBox
    {
        /// <summary>Every message shown, in order.</summary>
        public static List<string> Shown { get; } = new List<string>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Yes/No prompts answer Yes and every other prompt answers OK, so a test takes the
            // accepting path.
            return Show(messageBoxText, caption, button, icon, button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // Only the text is recorded; caption, buttons and icon are dropped. Shown is static
            // and shared by every test, so a test that reads it clears it first and runs with
            // parallelization off, as NewProjectTests does.
            Shown.Add(messageBoxText);
            return defaultResult;
        }
    }
}
