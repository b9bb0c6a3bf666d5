/*
 * Specializes the split refactoring for && chains, building nested if statements whose innermost
 * level holds the original body. When the original if has an else, ShouldAddElseStatement decides
 * whether copies of it go inside the new ifs. GenerateElseStatementLogic then always adds else
 * code after the new if and wraps the result in the parent's block tags.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using EnvDTE80;
using DevExpress.Refactor.Diagnostics;
using static DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_ExtraConditionals
{
    public class BreakApartConditionalRefactoring : BaseSplitConditionalRefactoring
    {
        /// <summary>
        /// Builds from the inside out. The last operand's if holds the body, each operand from the
        /// second-last down to the second wraps the previous level, and the first operand's if
        /// wraps everything. For a &amp;&amp; b &amp;&amp; c this gives if (a) { if (b) { if (c)
        /// body } }. When the else is duplicated, the single clone is added to each wrapping level.
        /// </summary>
        protected override string BreakAllConditionals(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes)
        {
            if (activeIf == null || expressions == null || nodes == null)
                return string.Empty;

            bool addElseStatement = ShouldAddElseStatement(activeIf);
            LanguageElement elseCode = null;
            if (addElseStatement)
                elseCode = GetElseStatementClone(activeIf);

            If outerIf = new If(expressions[0], null);
            If innerIf = new If(expressions[expressions.Count - 1], nodes);
            for (int i = expressions.Count - 2; i >= 1; --i)
            {
                If newIf = new If(expressions[i], null);
                newIf.AddNode(innerIf);

                if (addElseStatement)
                    newIf.AddNode(elseCode);

                innerIf = newIf;
            }
            outerIf.AddNode(innerIf);
            if (addElseStatement)
                outerIf.AddNode(elseCode);

            // With an else, the follow-up code is assembled separately; otherwise a caret marker
            // is prepended so the insertion leaves the caret at the start.
            if (activeIf.HasElseStatement)
                return GenerateElseStatementLogic(activeIf, outerIf);
            else
                return TextCommands.Caret + GenerateElement(outerIf);
        }
        /// <summary>
        /// Splits once at the caret: operands before it form the outer condition, and the rest form
        /// the inner if that keeps the body. A caret marker is the outer if's first node, so the
        /// caret lands inside it ahead of the inner if.
        /// </summary>
        protected override string BreakCurrentConditional(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret)
        {
            if (activeIf == null || expressions == null || nodes == null)
                return string.Empty;

            Expression outerExpression;
            Expression innerExpression;
            GetIfStatementExpressions(expressions, caret, out outerExpression, out innerExpression);

            bool addElseStatement = ShouldAddElseStatement(activeIf);
            If outerIf = new If(outerExpression, null);
            LanguageElement innerIf = new If(innerExpression, nodes);

            outerIf.AddNode(new SnippetCodeElement(TextCommands.Caret));
            outerIf.AddNode(innerIf);
            if (addElseStatement)
                outerIf.AddNode(GetElseStatementClone(activeIf));

            if (activeIf.HasElseStatement)
                return GenerateElseStatementLogic(activeIf, outerIf);
            else
                return GenerateElement(outerIf);
        }

        /// <summary>
        /// Emits the new if followed by else code. If the original body ends in a return, a clone
        /// of the else's final return follows, or the whole else clone when the else has no final
        /// return; otherwise the whole else clone follows.
        /// </summary>
        private string GenerateElseStatementLogic(If activeIf, If newIf)
        {
            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
            elementBuilder.AddNode(null, newIf);
            if (GetReturnNode(activeIf) != null)
            {
                Return returningNode = GetReturnNode(GetElseStatementClone(activeIf));
                if (returningNode != null)
                    elementBuilder.AddNode(null, returningNode.Clone() as Return);
                else
                    elementBuilder.AddNode(null, GetElseStatementClone(activeIf));
            }
            else
            {
                elementBuilder.AddNode(null, GetElseStatementClone(activeIf));
            }           

            string code = TextCommands.Caret + elementBuilder.GenerateCode();
            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);

            // Now, we must get the parent's block information
            ParentingStatement parentStatement = activeIf.Parent as ParentingStatement;
            if (parentStatement != null)
            {
                BlockInformationArgs args = CodeRush.Language.GetBlockNecessityInformation(parentStatement);
                // Unlike the base GenerateElement, tags are applied whenever args exist, even when
                // they are empty.
                if (args != null)
                    return args.BlockStartTag + code + args.BlockEndTag;
            }

            // Otherwise, return the code without block information.
            return code;
        }
        /// <summary>
        /// Returns the last child node when it is a Return, else null; an element without children
        /// gives null.
        /// </summary>
        private Return GetReturnNode(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element.NodeCount == 0)
                return null;

            int lastNodeIndex = element.NodeCount - 1;
            return element.Nodes[lastNodeIndex] as Return;
        }
        /// <summary>
        /// The else is duplicated when there is one, unless both the if body and the else end in a
        /// return.
        /// </summary>
        private bool ShouldAddElseStatement(If activeIf)
        {
            return activeIf != null && activeIf.HasElseStatement && (GetReturnNode(activeIf) == null || GetReturnNode(activeIf.ElseStatement) == null);
        }

        public override string Description
        {
            get
            {
                string text = BreakApartConditional.Description;
                if (this._HasElseStatement)
                    text += " The else block is duplicated to preserve program behavior.";
                return text;
            }
        }

        protected override LogicalOperator ExpectedOperator
        {
            get { return LogicalOperator.ConditionalAnd; }
        }
    }
}
