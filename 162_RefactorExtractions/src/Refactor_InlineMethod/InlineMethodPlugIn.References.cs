using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_InlineMethod
{
    // The references check.
    public partial class InlineMethodPlugIn
    {
        /// <summary>
        /// Whether every reference to the method in the scope (a file or the solution) can take its body: each is a call
        /// (not a method passed as a delegate), no parameter the body assigns receives a literal or a cast, the members the
        /// body reads are reachable from a caller in another type, and a method with several returns (or an iterator) is
        /// called where its type fits. A method whose body throws (not implemented) is not inlined. Without a scope (a
        /// file in no solution) there is nothing more to check.
        /// </summary>
        private bool AreValidReferences(Method targetMethod, LanguageElement activeElement, IElement scope, InlineType inlineType)
        {
            if (targetMethod == null || activeElement == null)
                return false;
            if (NotImplemented(targetMethod))
                return false;
            if (scope == null)
                return true;

            IElementCollection references = targetMethod.FindAllReferences(scope);
            if (references == null || references.Count == 0)
                return true;

            Dictionary<LanguageElement, IElementCollection> parameterReferencesTable = GetParameterReferencesTable(targetMethod);
            ITypeElement targetMethodType;
            bool checkReturnTypes = ShouldCheckMethodReturnTypes(targetMethod, out targetMethodType);
            LanguageElementCollection returnStatements = GetMethodReturnStatements(targetMethod);
            int returnStatementsCount = returnStatements == null ? 0 : returnStatements.Count;
            IElementCollection referencedMembers = null;

            foreach (IElement reference in references)
            {
                if (reference == null || reference == targetMethod || reference is IMethodElement)
                    continue;

                IElement call = GetCall(reference);
                if (call == null)
                    return false;

                if (HasWrongParameterAssignments(parameterReferencesTable, call))
                    return false;

                if (!TypesAreEqual(targetMethod, reference))
                {
                    if (referencedMembers == null)
                    {
                        List<string> namespaces;
                        referencedMembers = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DependencyResolver.GetReferencedMembers(targetMethod, out namespaces);
                    }
                    if (MethodHasOutsideNonAccessibleDependencies(referencedMembers, reference))
                        return false;
                }

                if (checkReturnTypes && targetMethodType != null && !CanInlineMethodWithFewReturns(call, targetMethodType, returnStatementsCount))
                    return false;
            }
            return true;
        }

        /// <summary>The call a reference to the method makes: the reference itself where it holds the arguments, else its parent when the reference is the called name (not one of its arguments); null for a method passed as a value.</summary>
        static IElement GetCall(IElement reference)
        {
            if (reference is IWithArguments)
                return reference;
            IWithArguments parent = reference.Parent as IWithArguments;
            if (parent == null)
                return null;
            IExpression expression = reference as IExpression;
            if (expression != null && parent.Args != null && parent.Args.IndexOf(expression) >= 0)
                return null;
            return reference.Parent;
        }
    }
}
