/*
 * Reports an error on each this(...) constructor initializer that resolves to the constructor
 * containing it. GetIssueElements walks the scope for constructor initializers and keeps those
 * aimed at This. It asks ConstructorCallItSelf whether each call resolves back to its own
 * constructor. CheckCodeIssues then adds an error for each result that is not suppressed.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ConstructorCannotCallItselfSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Returns true only when the initializer sits in a constructor and its declaration,
        /// resolved with GetDeclaration(false), matches that constructor through
        /// SourceModelUtils.DeclarationsMatch; any null along the way gives false.
        /// </summary>
        bool ConstructorCallItSelf(IConstructorInitializerElement initializer)
        {
            if (initializer == null)
                return false;

            var method = initializer.ParentMethod;
            if (method == null)
                return false;
            if (!method.IsConstructor)
                return false;

            IExpressionCollection arguments = initializer.Arguments;
            IParameterElementCollection parameters = method.Parameters;
            if (arguments == null || parameters == null)
                return false;

            // A constructor without parameters cannot accept any argument, so the costly declaration
            // lookup is skipped.
            if (parameters.Count == 0 && arguments.Count != 0)
                return false;
            IElement declaration = initializer.GetDeclaration(false);
            if (declaration == null)
                return false;
            // For example, C(int x) : this(x) resolves to C(int) itself and matches, while C() :
            // this(0) resolves to another overload and does not.
            return SourceModelUtils.DeclarationsMatch(ParserServices.SourceTreeResolver, method, declaration);
        }

        IElementCollection GetIssueElements(IElement scope)
        {
            var result = new IElementCollection();
            if (scope == null)
                return result;

            foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IConstructorInitializerElement))))
            {
                var initializer = element as IConstructorInitializerElement;
                if (initializer == null)
                    continue;
                // Initializers that target base are skipped, since only a this(...) call can reach
                // the same constructor.
                if (!initializer.Target.Equals(InitializerTarget.This))
                    continue;
                if (ConstructorCallItSelf(initializer))
                    result.Add(initializer);
            }
            return result;
        }
        
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            // Suppression is checked for each initializer, and the error is placed on the
            // initializer's first name range.
            foreach (IElement element in GetIssueElements(ea.Scope))
                if (!ea.IsSuppressed(element))
                    ea.AddError(element.FirstNameRange, "Constructor cannot call itself");
        }
    }
}
