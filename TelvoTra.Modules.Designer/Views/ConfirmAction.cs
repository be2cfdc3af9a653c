/*
 * Shows a Prism confirmation request as an OK/Cancel question box, sets Confirmed on its
 * Confirmation context to whether OK was pressed, then invokes the request's callback.
 */
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace TelvoTra.Modules.Designer.Views
{
    public class ConfirmAction : TriggerAction<DependencyObject>
    {
        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            (args?.Context as Confirmation).Confirmed = MessageBox.Show(args.Context.Content.ToString(), args.Context.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            args.Callback();
        }
    }
}
