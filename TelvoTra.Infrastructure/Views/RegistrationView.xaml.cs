using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Interactivity.InteractionRequest;
using TelvoTra.Infrastructure.Notifications;

namespace TelvoTra.Infrastructure.Views
{
    /// <summary>
    /// The registration dialog: edits the RegistrationNotification it is shown for, and tells
    /// RegistrationUtility whether a key was entered, user details were sent, or nothing was done.
    /// </summary>
    public partial class RegistrationView : UserControl, IInteractionRequestAware
    {
        public RegistrationView()
        {
            InitializeComponent();
        }

        public INotification Notification
        {
            get => DataContext as INotification;
            set => DataContext = value;
        }

        public Action FinishInteraction { get; set; }

        private void Finish(bool cancelled, bool keyRegistered)
        {
            if (DataContext is RegistrationNotification notification)
            {
                notification.isCancelled = cancelled;
                notification.isKeyRegistered = keyRegistered;
            }
            FinishInteraction?.Invoke();
        }

        private void RegisterUser_Click(object sender, RoutedEventArgs e) => Finish(false, false);

        private void RegisterKey_Click(object sender, RoutedEventArgs e) => Finish(false, true);

        private void Cancel_Click(object sender, RoutedEventArgs e) => Finish(true, false);
    }
}
