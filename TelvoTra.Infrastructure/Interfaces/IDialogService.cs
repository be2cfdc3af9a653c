/*
 * Abstraction for showing a single text message to the user.
 */
namespace TelvoTra.Infrastructure.Interfaces
{
    public interface IDialogService
    {
        void ShowMessage(string message);
    }
}
