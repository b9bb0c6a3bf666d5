using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Parameters
{
    // The plug-in's own look-ups of the method (or prototype) and of the call at a point.
    public partial class AddParameterPlugIn
    {
        /// <summary>The method (a C++ prototype included: the parser gives it as a Method) holding the point in the active file.</summary>
        Method GetActiveMethodOrPrototype(SourcePoint point)
        {
            LanguageElement element = CodeRush.Source.GetNodeAt(point);
            if (element == null)
                return null;
            return element as Method ?? element.GetParent(LanguageElementType.Method) as Method;
        }
        /// <summary>The call (statement or expression) or object creation whose reference holds the point; GetArguments and GetParensRange read it.</summary>
        LanguageElement GetActiveMethodCallOrExpression(SourcePoint point)
        {
            LanguageElement element = CodeRush.Source.GetNodeAt(point);
            if (element == null)
                return null;
            if (element is MethodCall || element is MethodCallExpression || element is ObjectCreationExpression)
                return element;
            return element.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression, LanguageElementType.ObjectCreationExpression);
        }
    }
    public partial class RemoveParameterAnalyzeInstruction
    {
        /// <summary>A declaration keeps the refactoring available when its modifiers and its method's signature let its parameters change.</summary>
        private bool IsAvailableForDeclaration(SourceTreeResolver resolver, IElement declaration, IMemberElement member)
        {
            return HasValidMemberAttributes(member) && IsValidMethod(member as IMethodElement);
        }
    }
}
