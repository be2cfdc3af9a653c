/*
 * Contract for an action that can be undone and then redone.
 */
namespace SyvaRel
{
    public interface IUndoRedoCommand
    {
        void Undo();

        void Redo();
    }
}
