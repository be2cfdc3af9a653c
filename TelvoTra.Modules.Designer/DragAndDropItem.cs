/*
 * Generic holder that wraps one value of type T for drag and drop.
 */
namespace TelvoTra.Modules.Designer
{
    internal class DragAndDropItem<T>
    {
        public T Value { get; set; }
    }
}
