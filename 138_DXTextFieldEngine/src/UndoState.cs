/*
 * Undo phases for ChangeUndoState; the undo units here pass only Undoing.
 */
namespace DX_TextFieldEngine
{
    internal enum UndoState
    {
        None,
        Undoing,
        Redoing
    }//UndoState
}
