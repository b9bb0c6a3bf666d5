/*
 * Change record of kind Delete that passes the deleted code to the base as both code values.
 */
namespace DevExpress.CodeRush.Core
{
    public class DeleteRec : ChangeRec
    {
        public DeleteRec(int modifiedLine, int deletedLine, string deletedCode): base(CodeChangeKind.Delete, modifiedLine, deletedLine, deletedCode, deletedCode)
        {}
    }
}
