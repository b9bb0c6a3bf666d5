using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Parallel
{
    public partial class ExecuteStatementAsynchronouslyPlugIn
    {
        /// <summary>
        /// Whether the call is already run by a Task.Factory.StartNew call: it stands in one of that call's arguments
        /// (the action or lambda it is handed). Such a call is not wrapped again.
        /// </summary>
        private bool IsStartNemMethodCallArgument(LanguageElement methodCall)
        {
            if (methodCall == null)
                return false;
            for (LanguageElement parent = methodCall.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is Member || parent is TypeDeclaration)
                    return false;
                if ((parent is MethodCall || parent is MethodCallExpression) && IsStartNewMethodCall(parent))
                    return true;
            }
            return false;
        }
    }
}
