/*
 * Exposes a parsed parameter element through IParameter, giving its name, its direction as two
 * flags and its type as text. TypeName converts the parameter's type to a language element,
 * simplifies it within its own file and then generates source text for it in the active language;
 * ToString joins that text with the name.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core;

namespace CR_IntelliRush
{
    public class ParameterAdapter: IParameter
    {
        private IParameterElement _ParameterElement;
        #region Constructor
        public ParameterAdapter(IParameterElement parameterElement)
        {
            if (parameterElement == null)
                throw new Exception("parameterElement == null");
            _ParameterElement = parameterElement;
        }
        #endregion
        #region IParameter Members
        public string Name
        {
            get { return _ParameterElement.Name; }
        }

        public string TypeName
        {
            get
            {
                var result = string.Empty;
                // Each step that yields null ends with an empty string: no type, a type that is
                // not a TypeReferenceExpression, or a failed simplification; ToString then gives a
                // leading space before the name.
                if (_ParameterElement.Type == null)
                    return result;
                var TypeRef = _ParameterElement.Type.ToLanguageElement() as TypeReferenceExpression;
                if (TypeRef == null)
                    return result;
                TypeRef = SourceModelUtils.SimplifyTypeReference(TypeRef.FileNode, TypeRef);
                if (TypeRef == null)
                    return result;
                result = CodeRush.Language.GenerateElement(TypeRef);
                return result;
            }
        }
        /// <summary>
        /// IsOut and IsRef test the same Direction value, so at most one of them is true.
        /// </summary>
        public bool IsOut
        {
            get { return _ParameterElement.Direction == ArgumentDirection.Out; }
        }
        public bool IsRef
        {
            get { return _ParameterElement.Direction == ArgumentDirection.Ref; }
        }
        public override string ToString()
        {
            return String.Format("{0} {1}", TypeName, Name);
        }

        #endregion
    }
}
