/*
 * Three layout options, with None as the default value 0.
 */
namespace TelvoTra.Infrastructure.Controls
{
    public enum LayoutStyle
    {
        None,
        Side,
        Overlay
    }
}
