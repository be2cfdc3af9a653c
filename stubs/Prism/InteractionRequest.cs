// Stand-in for Prism 6 (Prism.Interactivity.InteractionRequest): a view model raises a request, a
// trigger in its view shows the dialog, and the callback runs when the dialog ends.
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; }

        /// <summary>Call once the interaction has ended.</summary>
        public Action Callback { get; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        /// <summary>With no view listening, nothing is shown and the callback never runs.</summary>
        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }

    /// <summary>A dialog's view or view model that gets the notification and a way to close itself.</summary>
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }

        Action FinishInteraction { get; set; }
    }

    /// <summary>Fires its actions with the request's arguments whenever SourceObject raises Raised.</summary>
    public class InteractionRequestTrigger : System.Windows.Interactivity.EventTrigger
    {
        protected override string GetEventName() => nameof(IInteractionRequest.Raised);
    }

    /// <summary>
    /// Shows WindowContent in a window for a raised request. The content, or its DataContext, gets
    /// the notification and a FinishInteraction that closes the window; the request's callback runs
    /// when the window has closed.
    /// </summary>
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register(nameof(WindowContent), typeof(FrameworkElement), typeof(PopupWindowAction));

        public static readonly DependencyProperty IsModalProperty =
            DependencyProperty.Register(nameof(IsModal), typeof(bool), typeof(PopupWindowAction));

        public static readonly DependencyProperty CenterOverAssociatedObjectProperty =
            DependencyProperty.Register(nameof(CenterOverAssociatedObject), typeof(bool), typeof(PopupWindowAction));

        public FrameworkElement WindowContent
        {
            get => (FrameworkElement)GetValue(WindowContentProperty);
            set => SetValue(WindowContentProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public bool CenterOverAssociatedObject
        {
            get => (bool)GetValue(CenterOverAssociatedObjectProperty);
            set => SetValue(CenterOverAssociatedObjectProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            var content = WindowContent;
            if (args == null || content == null)
            {
                return;
            }
            var window = new Window
            {
                Title = args.Context.Title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = AssociatedObject != null ? Window.GetWindow(AssociatedObject) : null,
                WindowStartupLocation = CenterOverAssociatedObject ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
            };
            var aware = content as IInteractionRequestAware ?? content.DataContext as IInteractionRequestAware;
            if (aware != null)
            {
                aware.Notification = args.Context;
                aware.FinishInteraction = () => window.Close();
            }
            window.Closed += (s, e) =>
            {
                window.Content = null;
                args.Callback?.Invoke();
            };
            if (IsModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
