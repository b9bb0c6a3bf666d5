/*
 * Decides when each of the two assignment refactorings is offered and carries it out. Availability
 * runs through IsAvailable, GetActiveAssignment, IsValidSelection and IsValidAssignment. For
 * compression, the right side must be a binary chain whose leftmost operand is the assigned
 * target; for expansion, the operator must be compound. Applying runs through CompressAssignment
 * or ExpandAssignment, then GenerateAssignment, then ReplaceAssignment, which rewrites the
 * document text. Both directions share the operator mappings and the precedence table in
 * GetLevelOperator, and operands are cloned before new nodes are built from them.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Statements {
    public partial class ConvertAssignmentPlugIn : StandardPlugIn {
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        /// <summary>
        /// Returns true only when the element at the caret is an Assignment or lies inside one, a
        /// non-empty selection covers exactly that statement or its source expression, and the
        /// statement suits the requested direction. With no selection, neither refactoring is
        /// offered.
        /// </summary>
        private bool IsAvailable(LanguageElement active, bool selectionExists, SourceRange selection, AssignmentActions action) {
            Assignment activeAssignment = GetActiveAssignment(active);
            if (activeAssignment == null)
                return false;

            if (!IsValidSelection(activeAssignment,selectionExists,selection))
                return false;

            return IsValidAssignment(activeAssignment, action);
        }
        /// <summary>
        /// The ranges must be exactly equal, so a selection that covers only part of the statement,
        /// or runs past it, gives false.
        /// </summary>
        private bool IsValidSelection(Statement active, bool selectionExists, SourceRange selection){
            if(active == null || !selectionExists || selection.IsEmpty)
                return false;

            if(selection == active.Range)
                return true;

            // Selecting just the SourceExpression also counts. A null SourceExpression only
            // removes this second match.
            Expression src = active.SourceExpression;

            if(src!=null && selection == src.Range)
                return true;

            return false;
        }
        private bool IsValidAssignment(Assignment assignment, AssignmentActions action) {
            switch(action){
                case AssignmentActions.Compress: return IsValidAssignmentForCompress(assignment);
                case AssignmentActions.Expand: return IsValidAssignmentForExpand(assignment);
            }

            return false;
        }
        /// <summary>
        /// Only a plain '=' qualifies, so an assignment already in compound form is never offered
        /// compression. Outer parentheses around the whole right side are ignored, so x = (x + 1)
        /// is treated like x = x + 1.
        /// </summary>
        private bool IsValidAssignmentForCompress(Assignment assignment) {
            if(assignment==null || assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
                return false;

            Expression exp = assignment.Expression;
            if(exp == null)
                return false;

            exp = GetExpressionWithoutBrackets(exp);

            return CheckForBinaryOperator(exp, assignment.LeftSide);
        }
        /// <summary>
        /// Expansion is offered for every operator except plain '=' and None.
        /// </summary>
        private bool IsValidAssignmentForExpand(Assignment assignment) {
            if(assignment == null)
                return false;

            return IsValidAssignmentOperatorType(assignment.AssignmentOperator);
        }
        /// <summary>
        /// Follows the chain of left operands while they are binary expressions and returns the
        /// operator of the deepest one, which is the operator applied first to the leftmost
        /// operand. For x * 2 + 1 the tree is Add(Multiply(x, 2), 1), so the result is Multiply. A
        /// parenthesized left operand ends the walk because it is not a BinaryOperatorExpression.
        /// </summary>
        private BinaryOperatorType GetLeftPartBinaryOperator(BinaryOperatorExpression binaryOperator){
            if(binaryOperator == null)
                return BinaryOperatorType.None;

            BinaryOperatorType t = BinaryOperatorType.None;
            for(BinaryOperatorExpression exp = binaryOperator; exp != null; exp = exp.LeftSide as BinaryOperatorExpression)
                t = exp.BinaryOperator;

            return t;
        }
        /// <summary>
        /// Follows the same left chain as GetLeftPartBinaryOperator and returns the deepest left
        /// operand. For Add(Multiply(x, 2), 1) that is x, the operand compared with the assignment
        /// target.
        /// </summary>
        private Expression GetLeftElementBinaryOperator(BinaryOperatorExpression binaryOperator){
            if(binaryOperator == null)
                return null;

            Expression lastLeft = null;
            for(BinaryOperatorExpression exp = binaryOperator; exp != null; exp = exp.LeftSide as BinaryOperatorExpression)
                lastLeft = exp.LeftSide;

            return lastLeft;             
        }
        /// <summary>
        /// Builds the replacement the same way PreparePreview does, then rewrites the text. A null
        /// at any step leaves the document unchanged.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active, TextDocument document, AssignmentActions action) {
            Assignment assignment = GetActiveAssignment(active);
            if(assignment == null)
                return;

            Assignment newAssignment = null;

            switch (action) {
                case AssignmentActions.Compress: newAssignment = CompressAssignment(assignment); break;
                case AssignmentActions.Expand: newAssignment = ExpandAssignment(assignment); break;
            }

            if(newAssignment==null)
                return;

            ReplaceAssignment(assignment, newAssignment, document);
        }
        /// <summary>
        /// Turns target = target op rest into target op= rest by taking the right operand of the
        /// top-level binary expression. For x = x + a * b the top node is Add(x, Multiply(a, b)),
        /// giving x += a * b. Depends on IsValidAssignmentForCompress having confirmed that the
        /// leftmost operand matches the target.
        /// </summary>
        private Assignment CompressAssignment(Assignment activeAssignment) {
            if(activeAssignment == null || activeAssignment.LeftSide == null)
                return null;

            Expression leftSide = activeAssignment.LeftSide.Clone() as Expression;
            if(leftSide == null)
                return null;

            Expression source = GetExpressionWithoutBrackets(activeAssignment.Expression);
            BinaryOperatorExpression binaryOperator = source as BinaryOperatorExpression;

            if(binaryOperator == null || binaryOperator.RightSide == null)
                return null;

            Expression rightSide = binaryOperator.RightSide.Clone() as Expression;
            if(rightSide == null)
                return null;

            AssignmentOperatorType typeOperator = ConvertToAssignmentOperator(binaryOperator.BinaryOperator);

            return GenerateAssignment(leftSide, typeOperator, rightSide);
        }
        /// <summary>
        /// Turns a compound assignment into target = target op rest. For x *= a + b the operator is
        /// Multiply, and the result is x = x * (a + b); GetBinaryOperatorExpression adds the
        /// parentheses.
        /// </summary>
        private Assignment ExpandAssignment(Assignment activeAssignment) {
            if(activeAssignment == null || activeAssignment.LeftSide == null || activeAssignment.Expression == null)
                return null;

            Expression leftSide = activeAssignment.LeftSide.Clone() as Expression;
            Expression rightSide = activeAssignment.Expression.Clone() as Expression;

            if(leftSide == null || rightSide == null)
                return null;

            // In Visual Basic, &= means concatenation and ^= means exponentiation, so for that
            // language those operators map to Concatenation and Exponentiation instead of the
            // bitwise ones.
            BinaryOperatorType typeOperator = ConvertToBinaryOperator(activeAssignment.AssignmentOperator);
            BinaryOperatorExpression binaryOperator = GetBinaryOperatorExpression(leftSide, rightSide, typeOperator);

            if(binaryOperator == null)
                return null;

            return GenerateAssignment(leftSide, AssignmentOperatorType.Assignment, binaryOperator);
        }
        /// <summary>
        /// Removes outer parentheses from the new right side before building, so compressing x = x
        /// * (a + b) gives x *= a + b, not x *= (a + b). Returns null when the current language has
        /// no active element builder.
        /// </summary>
        private Assignment GenerateAssignment(Expression leftSide, AssignmentOperatorType typeOperator, Expression rightSide) {
            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();

            if(eb == null)
                return null;

            Expression source = GetExpressionWithoutBrackets(rightSide);

            if(source == null)
                return null;

            return eb.BuildAssignment(leftSide, source, typeOperator) as Assignment;
        }
        /// <summary>
        /// Wraps a binary right operand in parentheses when any operator in it, outside nested
        /// parentheses, has a level at least as high as the new operator's, since the operand would
        /// otherwise bind differently. For x -= a - b both levels are 1, giving x - (a - b). For x
        /// += a * b, Multiply's level 0 is below Add's level 1, giving x + a * b. Operands that are
        /// not binary expressions, including ones already in parentheses, are used as they are.
        /// </summary>
        private BinaryOperatorExpression GetBinaryOperatorExpression(Expression leftSide, Expression rightSide, BinaryOperatorType typeOperator) {
            Expression right = rightSide;
            if(rightSide is BinaryOperatorExpression) {
                bool needParen = false;
                List<BinaryOperatorType> operators = GetOperatorsFromBinaryOperator(rightSide);

                if(operators == null || operators.Count == 0)
                    needParen = true;
                else {
                    int level = GetLevelOperator(typeOperator);

                    foreach(BinaryOperatorType op in operators) {
                        if(GetLevelOperator(op)>= level)
                            needParen = true;
                    }
                }

                if(needParen)
                    right = new ParenthesizedExpression(rightSide);
            }

            return new BinaryOperatorExpression(leftSide, typeOperator, right);
        }
        /// <summary>
        /// Copies the range and its start point before deleting, so the text is inserted where the
        /// old statement began. The final line terminator is removed because the new text replaces
        /// only the statement's range. The inserted text is selected afterwards. Empty generated
        /// text stops the method before anything is deleted.
        /// </summary>
        private void ReplaceAssignment(LanguageElement oldAssignment, LanguageElement newAssignment, TextDocument document) {
            if(oldAssignment == null || newAssignment == null || document == null)
                return;

            SourceRange toDelete = oldAssignment.Range.Clone();
            SourcePoint toInsert = toDelete.Start.Clone();
            string text = CodeRush.Language.GenerateElement(newAssignment);

            if(string.IsNullOrEmpty(text))
                return;

            text=CodeRush.StrUtil.RemoveLastLineTerminator(text);
            document.DeleteText(toDelete);
            SourceRange newRange = document.InsertText(toInsert, text);
            CodeRush.Selection.SelectRange(newRange);
        }
        /// <summary>
        /// Removes any number of nested outer parentheses, so ((a + b)) gives a + b. Parentheses
        /// inside the expression are left alone.
        /// </summary>
        private Expression GetExpressionWithoutBrackets(Expression expressionWithBrackets) {
            if(expressionWithBrackets==null)
                return null;

            Expression source = expressionWithBrackets;
            while(source is ParenthesizedExpression) {
                source = (source as ParenthesizedExpression).Expression;
            }

            return source;
        }
        /// <summary>
        /// The active element may be the assignment itself or a node inside it, such as an operand.
        /// In the second case, GetParent looks up the enclosing Assignment.
        /// </summary>
        private Assignment GetActiveAssignment(LanguageElement active) {
            if(active == null)
                return null;

            if(active is Assignment)
                return active as Assignment;

            return active.GetParent(LanguageElementType.Assignment) as Assignment;
        }
        /// <summary>
        /// Lists the operators for which compression is offered. Bitwise And and Or are excluded in
        /// Visual Basic, and any operator not listed, such as IntegerDivision, Exponentiation or
        /// Concatenation, gives false.
        /// </summary>
        private bool IsValidBinaryOperatorType(BinaryOperatorType operatorType) {
            switch(operatorType) {
                case BinaryOperatorType.BitwiseAnd:
                case BinaryOperatorType.BitwiseOr: 
                {
                    if(CodeRush.Language.IsBasic)
                        return false;

                    return true;
                }
                case BinaryOperatorType.Add:
                case BinaryOperatorType.ExclusiveOr:   
                case BinaryOperatorType.Divide:   
                case BinaryOperatorType.Modulus:   
                case BinaryOperatorType.Multiply:   
                case BinaryOperatorType.Subtract:   
                case BinaryOperatorType.ShiftLeft:  
                case BinaryOperatorType.ShiftRight: { return true; }
            }

            return false;
        }
        private bool IsValidAssignmentOperatorType(AssignmentOperatorType typeOperaror) {
            if(typeOperaror == AssignmentOperatorType.Assignment || typeOperaror == AssignmentOperatorType.None)
                return false;

            return true;
        }
        /// <summary>
        /// Maps a compound assignment operator to the binary operator used for expansion. Operators
        /// with no match give None.
        /// </summary>
        private BinaryOperatorType ConvertToBinaryOperator(AssignmentOperatorType assignmentOperator) {
            switch(assignmentOperator) {
                case AssignmentOperatorType.BitAndEquals: {
                    if(CodeRush.Language.IsBasic)
                        return BinaryOperatorType.Concatenation;
                    else
                        return BinaryOperatorType.BitwiseAnd;
                }
                case AssignmentOperatorType.BitOrEquals: return BinaryOperatorType.BitwiseOr;
                case AssignmentOperatorType.MinusEquals: return BinaryOperatorType.Subtract;
                case AssignmentOperatorType.PercentEquals: return BinaryOperatorType.Modulus;
                case AssignmentOperatorType.PlusEquals: return BinaryOperatorType.Add;
                case AssignmentOperatorType.ShiftLeftEquals: return BinaryOperatorType.ShiftLeft;
                case AssignmentOperatorType.ShiftRightEquals: return BinaryOperatorType.ShiftRight;
                case AssignmentOperatorType.SlashEquals: return BinaryOperatorType.Divide;
                case AssignmentOperatorType.StarEquals: return BinaryOperatorType.Multiply;
                case AssignmentOperatorType.XorEquals: {
                    if(CodeRush.Language.IsBasic)
                        return BinaryOperatorType.Exponentiation;
                    else
                        return BinaryOperatorType.ExclusiveOr;
                }
                case AssignmentOperatorType.BackSlashEquals: return BinaryOperatorType.IntegerDivision;
            }

            return BinaryOperatorType.None;
        }
        /// <summary>
        /// Maps in the opposite direction to ConvertToBinaryOperator, including the Visual Basic
        /// pairs Exponentiation to ^= and Concatenation to &amp;=. Anything without a mapping gives
        /// None.
        /// </summary>
        private AssignmentOperatorType ConvertToAssignmentOperator(BinaryOperatorType typeOperator) {
            switch(typeOperator) {
                case BinaryOperatorType.None: return AssignmentOperatorType.None;
                case BinaryOperatorType.Add: return AssignmentOperatorType.PlusEquals;
                case BinaryOperatorType.BitwiseAnd: return AssignmentOperatorType.BitAndEquals;
                case BinaryOperatorType.BitwiseOr: return AssignmentOperatorType.BitOrEquals;
                case BinaryOperatorType.ExclusiveOr: return AssignmentOperatorType.XorEquals;
                case BinaryOperatorType.Divide: return AssignmentOperatorType.SlashEquals;
                case BinaryOperatorType.Modulus: return AssignmentOperatorType.PercentEquals;
                case BinaryOperatorType.Multiply: return AssignmentOperatorType.StarEquals;
                case BinaryOperatorType.Subtract: return AssignmentOperatorType.MinusEquals;
                case BinaryOperatorType.ShiftLeft: return AssignmentOperatorType.ShiftLeftEquals;
                case BinaryOperatorType.ShiftRight: return AssignmentOperatorType.ShiftRightEquals;
                case BinaryOperatorType.IntegerDivision: return AssignmentOperatorType.BackSlashEquals;
                case BinaryOperatorType.Exponentiation: return AssignmentOperatorType.XorEquals;
                case BinaryOperatorType.Concatenation: return AssignmentOperatorType.BitAndEquals;
                default:return AssignmentOperatorType.None;
            }
        }
        /// <summary>
        /// Operands match when they resolve to the same declaration and generate the same text. An
        /// unresolved identifier gives false, so compression is not offered for it.
        /// </summary>
        private bool Compare(Expression leftSideAssignment, Expression leftSideBinary){
            if(leftSideAssignment == null || leftSideBinary == null)
                return false;

            IElement leftFullAssignment = leftSideAssignment.GetDeclaration();
            IElement leftFullBinary = leftSideBinary.GetDeclaration();

            if(leftFullAssignment == null || leftFullBinary == null)
                return false;

            if(!leftFullAssignment.Equals(leftFullBinary))
                return false;

            // Matching declarations are not enough on their own. Both operands must also generate
            // identical text, so they must be written the same way.
            return CodeRush.Language.GenerateElement(leftSideAssignment) == CodeRush.Language.GenerateElement(leftSideBinary);
        }
        /// <summary>
        /// Collects operators in order, left to right as written. A ParenthesizedExpression or any
        /// other non-binary node adds nothing, so operators inside parentheses are not collected: a
        /// * 5 + (3 * y - 2) gives [Multiply, Add].
        /// </summary>
        private List<BinaryOperatorType> GetOperatorsFromBinaryOperator(LanguageElement element){
            List<BinaryOperatorType> list = new List<BinaryOperatorType>();

            BinaryOperatorExpression bin = element as BinaryOperatorExpression;

            if(bin == null)
                return list;

            List<BinaryOperatorType> left = GetOperatorsFromBinaryOperator(bin.LeftSide);
            List<BinaryOperatorType> right = GetOperatorsFromBinaryOperator(bin.RightSide);
            list.AddRange(left);
            list.Add(bin.BinaryOperator);
            list.AddRange(right);

            return list;
        }
        /// <summary>
        /// Precedence levels where a lower number binds more tightly. Every operator not listed
        /// shares the loosest level, 6.
        /// </summary>
        private int GetLevelOperator(BinaryOperatorType typeOperator){
            switch(typeOperator){
                case BinaryOperatorType.Exponentiation:
                    return -1;
                case BinaryOperatorType.Divide:
                case BinaryOperatorType.Modulus:
                case BinaryOperatorType.Multiply:
                    return 0;
                case BinaryOperatorType.Add:
                case BinaryOperatorType.Subtract:
                    return 1;
                case BinaryOperatorType.ShiftLeft:
                case BinaryOperatorType.ShiftRight:
                case BinaryOperatorType.UnsignedShiftRight:
                    return 2;
                case BinaryOperatorType.BitwiseAnd:
                    return 3;
                case BinaryOperatorType.ExclusiveOr:
                    return 4;
                case BinaryOperatorType.BitwiseOr:
                    return 5;
                default: return 6;
            }
        }
        /// <summary>
        /// The right side must be a binary expression, and its first-applied operator must be
        /// allowed. That operator must be the only loose one at the outer level, and the leftmost
        /// operand must match the assignment target.
        /// </summary>
        private bool CheckForBinaryOperator(Expression expression, Expression leftSideAssignment) {
            BinaryOperatorExpression binaryOperator = expression as BinaryOperatorExpression;
            if(binaryOperator == null)
                return false;

            BinaryOperatorType type = GetLeftPartBinaryOperator(binaryOperator);

            if(!IsValidBinaryOperatorType(type))
                return false;

            if(!CheckValidBinaryOperator(type, binaryOperator))
                return false;

            Expression leftSideBinary = GetLeftElementBinaryOperator(binaryOperator);

            if(leftSideAssignment == null || leftSideBinary == null)
                return false;

            return Compare(leftSideAssignment, leftSideBinary);
        }
        /// <summary>
        /// Counts the operators whose level is at least that of the leftmost operator. The leftmost
        /// operator always counts itself, so a second one makes the method return false. For a * 5
        /// + (3 * y - 2) the list is [Multiply, Add], Multiply has level 0, and both count, so the
        /// result is false. For x + 1 * 2 only Add counts, so the result is true.
        /// </summary>
        private bool CheckValidBinaryOperator(BinaryOperatorType typeOperator, BinaryOperatorExpression binaryOperator){
            // Operator without parentheses: a * 5 + (3 * y - 2)
            List<BinaryOperatorType> operators = GetOperatorsFromBinaryOperator(binaryOperator);
            if(operators == null || operators.Count == 0)
                return false;

            int level = GetLevelOperator(typeOperator);
            bool exist = false;
            for(int i=0;i<operators.Count;i++) {
                if(GetLevelOperator(operators[i]) >= level) {
                    if(exist)
                        return false;

                    exist = true;
                }
            }
            return true;
        }
    }
}
