/*
 * Creates vectors bound to this space and produces vector data through a delegate given to
 * SetDataFunction, so that delegate must be set before CreateData is called.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeVectorSpace
    {
        DuplicateCodeVectorDataFunction _DataFunction;

        public DuplicateCodeVectorSpace()
        {
        }

        public IDuplicateCodeVectorData CreateData()
        {
            return _DataFunction();
        }

        public DuplicateCodeVector CreateVector()
        {
            return new DuplicateCodeVector(this);
        }

        public void SetDataFunction(DuplicateCodeVectorDataFunction dataFunction)
        {
            _DataFunction = dataFunction;
        }
    }
}
