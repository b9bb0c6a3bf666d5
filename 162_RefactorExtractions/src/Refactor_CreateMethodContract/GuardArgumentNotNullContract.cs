/*
 * Emits a Guard.ArgumentNotNull call for an element, passing the element's name followed by that
 * name in quotes. The refactoring is available only if the base check passes and one of two Guard
 * types exists in the solution. The first type found decides the namespace stored in
 * _TargetGuardNamespace, which NamespaceReferenceName returns. IsAvailable must therefore succeed
 * before the namespace is read.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMethodContract
{
    public class GuardArgumentNotNullContract : AssertionRefactoring
    {
        /// <summary>
        /// Stays null until IsAvailable finds a Guard type, and afterwards keeps the most recently
        /// found namespace.
        /// </summary>
        private string _TargetGuardNamespace;

        public GuardArgumentNotNullContract() : base() { }

        protected override string AssertionClassName
        {
            get { return "Guard"; }
        }
        protected override string AssertionMethodName
        {
            get { return "ArgumentNotNull"; }
        }
        protected override string AssertionMessage
        {
            get { return "{0}"; }
        }

        protected override string NamespaceReferenceName
        {
            get { return _TargetGuardNamespace; }
        }

        public override string Name
        {
            get { return "Guard.ArgumentNotNull"; }
        }

        public override string Caption
        {
            get { return "Guard.ArgumentNotNull"; }
        }

        public override string Description
        {
            get { return "Checks if the passed-in argument is not null. Throws an ArgumentNullException otherwise."; }
        }
        /// <summary>
        /// Builds two snippet arguments from the element's name; for an element named value, the
        /// arguments are value and "value".
        /// </summary>
        protected override ExpressionCollection GetAssertionArguments(LanguageElement element, bool projectIsNative)
        {
            string elementName = element.Name;
            ExpressionCollection result = new ExpressionCollection();
            result.Add(new SnippetExpression(elementName));
            result.Add(new SnippetExpression(CodeRush.StrUtil.AddQuotes(elementName)));
            return result;
        }
        /// <summary>
        /// The namespace is changed only when a Guard type is found. If the base check fails, or if
        /// neither type exists, it returns false and leaves the earlier namespace as it was. When
        /// both types exist, the first one checked wins.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context)
        {
            if (base.IsAvailable(context))
            {
                if (CodeRush.Source.FindType("DevExpress.Utils.Guard") != null)
                {
                    // The separator comes from the active language, as in the contract
                    // refactorings.
                    _TargetGuardNamespace = string.Format("DevExpress{0}Utils", CodeRush.Language.TypeAccessOperator);
                    return true;
                }
                else if (CodeRush.Source.FindType("DevExpress.ExpressApp.Utils.Guard") != null)
                {
                    _TargetGuardNamespace = string.Format("DevExpress{0}ExpressApp{0}Utils", CodeRush.Language.TypeAccessOperator);
                    return true;
                }
            }
            return false;
        }
    }
}
