/*
 * Removes variables that the "Unused variable" issue provider reports in a source file. For each
 * issue, the element at the issue start is climbed to the nearest Variable. A query range variable
 * is handled by removing its from clause, and only when another from clause sits next to it. A
 * variable initialized by a method call keeps the call: a field is left untouched, and a local
 * gets a standalone call statement inserted at its position. Every other variable found is marked
 * removed.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveUnusedVariables : CodeCleanupRuleBase
    {
        public override bool Supports(StructuralParser.LanguageElement element)
        {
            return element is StructuralParser.ISourceFile;
        }

        #region Overrides
        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            CheckProvider(GetIssueProvider("Unused variable"), element);
            return element;
        }

        /// <summary>
        /// Returns without any change when the provider, the element or the issue list is null.
        /// </summary>
        private void CheckProvider(CodeIssueProvider provider, StructuralParser.LanguageElement element)
        {
            if (provider == null || element == null)
                return;
            IEnumerable<CodeIssue> issues = provider.GetCodeIssues(element);
            if (issues == null)
                return;
            foreach (var issue in issues)
            {
                StructuralParser.LanguageElement node = element.GetNodeAt(issue.Range.Start);
                StructuralParser.Variable variable = node as StructuralParser.Variable;
                // Climbs until a Variable is found or the root is passed; when the node runs out,
                // no variable is found and the issue is skipped.
                while (variable == null && node != null)
                {
                    node = node.Parent;
                    variable = node as StructuralParser.Variable;
                }

                if (variable != null)
                {
                    var queryIdent = variable as StructuralParser.QueryIdent;
                    if (queryIdent != null)
                    {
                        var fromExpression = queryIdent.GetParent(StructuralParser.LanguageElementType.FromExpression) as StructuralParser.FromExpression;
                        // A from clause is removed only when it has a from clause next to it; in
                        // both cases the query variable itself is never marked removed.
                        if (fromExpression != null
                            && (fromExpression.PreviousSibling is StructuralParser.FromExpression
                                || fromExpression.NextSibling is StructuralParser.FromExpression))
                        {
                            fromExpression.IsRemoved = true;
                        }

                        continue;
                    }

                    var initializedValue = variable as StructuralParser.InitializedValue;
                    if(initializedValue != null && (initializedValue.Expression is StructuralParser.MethodCallExpression))
                    {
                        // A field initialized by a call is skipped entirely, neither rewritten nor
                        // removed.
                        if (variable.IsField)
                            continue;

                        // The call expression is cloned, so the new statement shares no nodes with
                        // the declaration that is about to be removed.
                        StructuralParser.MethodCall newMethodCall = StructuralParser.MethodCall.FromMethodCallExpression((initializedValue.Expression.Clone() as StructuralParser.MethodCallExpression));
                        // Inserting at the variable's index puts the call just before the
                        // declaration, which is then marked removed below; if the variable is not
                        // among its parent's nodes, no call is inserted but the variable is still
                        // removed.
                        int index = initializedValue.Parent.Nodes.IndexOf(variable);
                        if(index > -1)
                            initializedValue.Parent.InsertNode(index, newMethodCall);
                    }

                    variable.IsRemoved = true;
                }
            }
        }

        public override string Name
        {
            get
            {
                return "Remove unused variables";
            }
        }

        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get
            {
                return StructuralParser.SourceTreeEnumerationMode.None;
            }
        }
        #endregion
    }
}
