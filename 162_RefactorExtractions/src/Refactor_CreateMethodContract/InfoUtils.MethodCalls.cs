using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CreateMethodContract
{
    public partial class InfoUtils
    {
        /// <summary>
        /// True when the reference is an argument of a call of the method named name (qualified by
        /// qualifierName: null takes any qualifier, an empty one none), given in call. With findInParents
        /// the reference may stand deeper in an argument (Debug.Assert(x != null)); the walk stops at the
        /// first element that is no expression nor call.
        /// </summary>
        static private bool InMethodCall(ReferenceExpressionBase expr, string qualifierName, string name, bool findInParents, out LanguageElement call)
        {
            call = null;
            if (expr == null)
                return false;
            for (LanguageElement parent = expr.Parent; parent != null; parent = parent.Parent)
            {
                MethodReferenceExpression reference = GetMethodReference(parent);
                if (reference != null && reference.Name == name && QualifierMatches(reference.Qualifier, qualifierName))
                {
                    call = parent;
                    return true;
                }
                if (!findInParents || !(parent is Expression))
                    return false;
            }
            return false;
        }

        static bool QualifierMatches(Expression qualifier, string qualifierName)
        {
            if (qualifierName == null)
                return true;
            if (qualifier == null)
                return qualifierName.Length == 0;
            return qualifier.Name == qualifierName;
        }
    }
}
