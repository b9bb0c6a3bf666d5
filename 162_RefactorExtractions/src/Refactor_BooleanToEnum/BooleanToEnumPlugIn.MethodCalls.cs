using DevExpress.CodeRush.StructuralParser;

namespace Refactor_BooleanToEnum
{
    public partial class BooleanToEnumPlugIn
    {
        /// <summary>
        /// The call a reference to the changed method stands in: the reference itself when it is a
        /// call (a call statement or a call expression), else the nearest call of either kind that
        /// holds it; null for a reference outside any call.
        /// </summary>
        LanguageElement GetMethodCallFromReference(LanguageElement reference)
        {
            if (reference == null)
                return null;
            if (reference is MethodCall || reference is MethodCallExpression)
                return reference;
            return reference.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression);
        }
    }
}
