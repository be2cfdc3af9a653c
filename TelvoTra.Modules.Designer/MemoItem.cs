/*
 * Empty internal class with no members, holding no data or behavior.
 */
namespace TelvoTra.Modules.Designer
{
    internal class MemoItem
    {
    }
}
