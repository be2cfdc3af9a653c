/*
 * Four view modes, with None as the default value 0.
 */
namespace TelvoTra.Infrastructure.Views
{
    public enum ViewModeEnum
    {
        None,
        Business,
        Design,
        Transition
    }
}
