/*
 * Backs a Prism interaction dialog that adds a node: the request's BusinessNotification arrives
 * through Notification, AddNode validates its NodeName and marks it confirmed, and
 * CancelInteraction marks it unconfirmed. On success it also switches the shared BusinessViewModel
 * to show the sub-business list and hide the detail list. Both commands end by calling
 * FinishInteraction, which must be assigned before either runs.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Windows;
using TelvoTra.Modules.Business.Notifications;

namespace TelvoTra.Modules.Business.ViewModels
{
    public class AddNodeViewModel : BindableBase, IInteractionRequestAware
    {
        /// <summary>
        /// Color name bound to the name label; it is set to Red after a failed validation and is
        /// never reset here.
        /// </summary>
        private string nameLabelForeColor = "Black";
        public string NameLabelForeColor
        {
            get { return this.nameLabelForeColor; }
            set { SetProperty(ref this.nameLabelForeColor, value); }
        }

        private BusinessNotification notification;

        private BusinessViewModel businessViewModel;
        public BusinessViewModel BusinessViewModel
        {
            get { return this.businessViewModel; }
            set { SetProperty(ref this.businessViewModel, value); }
        }


        public DelegateCommand AddNodeCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public AddNodeViewModel(BusinessViewModel businessViewModel)
        {
            this.BusinessViewModel = businessViewModel;
            AddNodeCommand = new DelegateCommand(AddNode);
            CancelCommand = new DelegateCommand(CancelInteraction);
        }

        public Action FinishInteraction { get; set; }

        public INotification Notification
        {
            get { return notification; }
            set
            {
                // Values of any other INotification type are ignored, so the previous notification
                // stays.
                if (value is BusinessNotification businessNotification)
                {
                    this.notification = businessNotification;
                    OnPropertyChanged(() => this.Notification);
                }
            }
        }

        public void AddNode()
        {
            if (notification != null)
            {
                // A name made only of spaces also fails, and the dialog stays open because
                // FinishInteraction is skipped.
                if(notification.NodeName.Trim() == "")
                {
                    MessageBox.Show("業務フロー名は必須項目です", "業務追加エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    NameLabelForeColor = "Red";
                    return;
                }
                notification.Confirmed = true;
                this.businessViewModel.SubBusinessListBoxVis = Visibility.Visible;
                this.businessViewModel.DetailBusinessListBoxVis = Visibility.Collapsed;
            }

            // With no notification, the dialog closes without setting Confirmed.
            this.FinishInteraction();
        }

        public void CancelInteraction()
        {
            if (notification != null)
            {
                notification.Confirmed = false;
            }
            this.FinishInteraction();
        }
    }
}
