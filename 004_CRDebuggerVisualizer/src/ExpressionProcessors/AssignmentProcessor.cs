/*
 * Templates an assignment. The operator is recorded as a decoration and the right side of a
 * sanitized copy is replaced by a template code. The code then walks down the left side for as
 * long as it is itself an assignment with the same binary operator, templating each nested right
 * side. The deepest left side gets the last template code, and the whole sanitized tree is
 * regenerated into TemplatedCode. Assignments are visualizable but never valid top expressions.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class AssignmentProcessor : BasePreRoslynExpressionProcessor<AssignmentExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, AssignmentExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));

            PreRoslynRuntimeCodeGenerator codeGen = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;

            var sanitizedExpression = (AssignmentExpression)codeGen.SanitizeExpression(expression, cache);
            string code = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, code));
            ReplaceWithTemplate(sanitizedExpression.RightSide, code);

            // The original and sanitized trees are walked in lockstep, so each node registered
            // from the original maps to the template placed at the same position in the sanitized
            // copy.
            AssignmentExpression currentExpression = expression;
            AssignmentExpression currentExpressionLookup = null;

            AssignmentExpression currentSanitizedExpression = sanitizedExpression;
            AssignmentExpression currentSanitizedExpressionLookup = null;

            do
            {
                currentExpressionLookup = CheckForSimilarOperator(currentExpression, currentExpression.LeftSide);
                currentSanitizedExpressionLookup = CheckForSimilarOperator(currentSanitizedExpression, currentSanitizedExpression.LeftSide);

                if (currentExpressionLookup != null && currentSanitizedExpressionLookup != null)
                {
                    info.Add(new ExpressionDecor(currentExpressionLookup.OperatorRange, currentExpressionLookup.OperatorText));

                    code = info.CreateTemplateCode();
                    info.Add(new PreRoslynExpressionTreeNodeData(currentExpressionLookup.RightSide, code));
                    // This replaces the nested sanitized right side found in this pass.
                    ReplaceWithTemplate(currentSanitizedExpressionLookup.RightSide, code);

                    currentExpression = currentExpressionLookup;
                    currentSanitizedExpression = currentSanitizedExpressionLookup;
                }
            }
            while (currentExpressionLookup != null && currentSanitizedExpressionLookup != null);

            // After the loop the left side of the deepest matched assignment is templated. With no
            // nested match this is simply the outer left side, so a plain a = b yields two
            // template codes: one for b and one for a.
            code = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(currentExpression.LeftSide, code));
            ReplaceWithTemplate(currentSanitizedExpression.LeftSide, code);

            info.TemplatedCode = codeGen.GenerateSanitizedExpression(sanitizedExpression);
        }

        protected override bool IsValidTopExpressionCore(AssignmentExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return false;
        }

        protected override bool CanBeVisualizedCore(AssignmentExpression expression, IDeclarationCache cache)
        {
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, AssignmentExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }

        /// <summary>
        /// Returns the left side as an assignment only when it is one and has the same
        /// BinaryOperator as the parent. Any other left side, or a different operator, returns null
        /// and ends the walk.
        /// </summary>
        static AssignmentExpression CheckForSimilarOperator(AssignmentExpression parent, Expression leftSide)
        {
            AssignmentExpression expressionChildAssignment = leftSide as AssignmentExpression;

            if (expressionChildAssignment == null)
                return null;

            var parentBinaryOperator = parent.BinaryOperator;
            var childBinaryOperator = expressionChildAssignment.BinaryOperator;

            if(parentBinaryOperator == childBinaryOperator)
            {
                return expressionChildAssignment;
            }

            return null;
        }
    }
}
