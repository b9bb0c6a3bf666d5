/*
 * Wraps a parsed type element as the engine's IType, reading FullName and Name from the element on
 * each access rather than copying them.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core;

namespace CR_IntelliRush
{
    public class TypeAdapter : IType
    {
        ITypeElement _TypeElement;
        public TypeAdapter(ITypeElement typeElement)
        {
            _TypeElement = typeElement;
        }
        #region IType Members
        public string FullName
        {
            get { return _TypeElement.FullName; }
        }

        public string Name
        {
            get { return _TypeElement.Name; }
        }

        #endregion
    }
}
