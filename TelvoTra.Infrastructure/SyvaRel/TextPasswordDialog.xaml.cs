/*
 * Shows a modal password prompt and, when OK is pressed, returns the typed password through the
 * ref argument. Every password change passes through TextInputDialog.CheckInputText with the input
 * type and length limits set before the dialog opens, and the box is reset to the accepted text
 * whenever it differs. Text composition handlers track IME state so that filtering waits until a
 * composition is finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvaRel
{
    /// <summary>
    /// TextPasswordDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class TextPasswordDialog : UniDialog
    {
        /// <summary>
        /// Last text accepted by CheckInputText; it starts empty and is passed back in as the
        /// previous value on each change.
        /// </summary>
        string mSaveText = string.Empty;
        private TEXT_INPUT_TYPE mInputType;
        private int mMaxLength;
        private MAX_LENGTH_UNIT mMaxLengthUnit;

        private TextPasswordDialog()
        {
            InitializeComponent();

            TextCompositionManager.AddPreviewTextInputHandler(passwordBox, OnPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(passwordBox, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(passwordBox, OnPreviewTextInputUpdate);
        }

        /// <summary>
        /// True from composition start until final input arrives or the composition text becomes
        /// empty; while true, filtering is skipped so unfinished IME text is not rejected.
        /// </summary>
        private bool imeFlag = false;
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            imeFlag = false;
        }
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            imeFlag = true;
        }
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // An empty composition string means nothing is being composed any more, so filtering
            // resumes.
            if (e.TextComposition.CompositionText.Length == 0)
            {
                imeFlag = false;
            }
        }

        //moduleから直接呼ぶ
        public static bool ShowDialog(string comment, ref string inputText, TEXT_INPUT_TYPE inputType = TEXT_INPUT_TYPE.DEFAULT, int maxLength = 0, MAX_LENGTH_UNIT maxLengthUnit = MAX_LENGTH_UNIT.UTF8)
        {
            var dlg = new TextPasswordDialog();
            dlg.comment.Text = comment;
            dlg.passwordBox.Password = inputText;

            var info = typeof(PasswordBox);
            var infos = info.GetMembers(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            foreach (var i in infos)
            {
                Console.WriteLine("{0} - {1}", i.MemberType, i.Name);
            }

            // PasswordChanged reads these fields, so they are set before the dialog is shown.
            dlg.mInputType = inputType;
            dlg.mMaxLength = maxLength;
            dlg.mMaxLengthUnit = maxLengthUnit;
            var ret = false;
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true (OK) copies the text back,
            // otherwise inputText is left as passed in.
            if (result == true)
            {
                inputText = dlg.passwordBox.Password;
                ret = true;
            }
            return ret;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (imeFlag) return;

            var inputText = passwordBox.Password;
            mSaveText = TextInputDialog.CheckInputText(inputText, mSaveText, mInputType, mMaxLength, mMaxLengthUnit);
            // When the checked text differs from what was typed, the box is overwritten so it
            // shows only accepted text.
            if (inputText != mSaveText)
            {
                e.Handled = true;
                passwordBox.Password = mSaveText;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts in the password box so typing can begin at once.
            passwordBox.Focus();
        }
    }
}
