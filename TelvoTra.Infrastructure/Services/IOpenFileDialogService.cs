/*
 * Contract for an open-file dialog whose result comes back as a string.
 */
using TelvoTra.Infrastructure.Interfaces;

namespace TelvoTra.Infrastructure.Services
{
    public interface IOpenFileDialogService
    {
        string ShowDialog();
    }
}
