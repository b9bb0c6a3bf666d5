namespace DevExpress.ZenmeRix.Decompiler {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DevExpress.CodeRush.StructuralParser;
	class ConditionTree {
		ConditionTree _IfBranchTarget;
		ConditionTree _ElseBranchTarget;
		/// <summary>
		/// An If node carries the test; any other element is a leaf target that a branch ends at.
		/// </summary>
		LanguageElement _Element;
		internal static bool TargetsAreEqual(ConditionTree target1, LanguageElement target2) {
			if(target1 == null || target1.Element == null)
				return false;
			return TargetsAreEqual(target1.Element, target2);
		}
		/// <summary>
		/// Two targets match if they are the same object, or are both continue, both break, gotos
		/// to one label, or both value-less returns, or an AdvancedReturn and a label with the same
		/// name, or primitives of equal truthiness.
		/// </summary>
		internal static bool TargetsAreEqual(LanguageElement target1, LanguageElement target2) {
			if(target1 == target2)
				return true;
			if(target1.ElementType == LanguageElementType.Continue && target2.ElementType == LanguageElementType.Continue)
				return true;
			if(target1.ElementType == LanguageElementType.Break && target2.ElementType == LanguageElementType.Break)
				return true;
			if(target1 is CorrectGoto && target2 is CorrectGoto && ((CorrectGoto)target1).Label == ((CorrectGoto)target2).Label)
				return true;
			if(target1.ElementType == LanguageElementType.Return && target2.ElementType == LanguageElementType.Return && ((Return)target1).Expression == null && ((Return)target2).Expression == null)
				return true;
			AdvancedReturn return1 = target1 as AdvancedReturn;
			AdvancedReturn return2 = target2 as AdvancedReturn;
			if(return1 != null && target2.ElementType == LanguageElementType.Label)
				return return1.Label == target2.Name;
			if(return2 != null && target1.ElementType == LanguageElementType.Label)
				return return2.Label == target1.Name;
			PrimitiveExpression exp1 = target1 as PrimitiveExpression;
			PrimitiveExpression exp2 = target2 as PrimitiveExpression;
			if(exp1 == null || exp2 == null)
				return false;
			// A primitive counts as true only when it is bool true or a nonzero int.
			bool t1IsTrueExpression = (exp1.PrimitiveType == PrimitiveType.Bool && (bool)exp1.PrimitiveValue) || (exp1.PrimitiveType == PrimitiveType.Int && (int)exp1.PrimitiveValue != 0);
			bool t2IsTrueExpression = (exp2.PrimitiveType == PrimitiveType.Bool && (bool)exp2.PrimitiveValue) || (exp2.PrimitiveType == PrimitiveType.Int && (int)exp2.PrimitiveValue != 0);
			if(t1IsTrueExpression && t2IsTrueExpression)
				return true;
			// Any primitive that is not true matches any other that is not, including types other
			// than bool and int.
			if(!t1IsTrueExpression && !t2IsTrueExpression)
				return true;
			return false;
		}
		/// <summary>
		/// The reference lookup runs first, and the looser TargetsAreEqual check is used only when
		/// it fails.
		/// </summary>
		internal static bool ContainsTarget(LanguageElementCollection targets, LanguageElement target) {
			if(targets.Contains(target))
				return true;
			foreach(LanguageElement e in targets) {
				if(TargetsAreEqual(e, target))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true when a leaf child on one side matches the target of the opposite side. The
		/// if side is checked first, and its answer stands even if the else side would also match.
		/// </summary>
		bool NeedInverse(LanguageElement ifTarget, LanguageElement elseTarget) {
			if(_IfBranchTarget != null && !(_IfBranchTarget.Element is If))
				return TargetsAreEqual(_IfBranchTarget.Element, elseTarget);
			if(_ElseBranchTarget != null && !(_ElseBranchTarget.Element is If))
				return TargetsAreEqual(_ElseBranchTarget.Element, ifTarget);
			return false;
		}
		void Inverse() {
			If ifElement = _Element as If;
			if(ifElement == null)
				return;
			Expression condition = ifElement.Condition as Expression;
			if(condition == null)
				return;
			// The replacement If has an empty body and the reversed condition, and the children
			// are swapped, so each path still reaches the same target.
			_Element = new If(OptimizeHelper.ReverseConditionUnsimplified(condition), LanguageElementCollection.Empty);
			ConditionTree tempBranch = _IfBranchTarget;
			_IfBranchTarget = _ElseBranchTarget;
			_ElseBranchTarget = tempBranch;
		}
		void InverseIfNeed(LanguageElement ifTarget, LanguageElement elseTarget) {
			if(NeedInverse(ifTarget, elseTarget))
				Inverse();
		}
		List<Expression> GetIfTargetExpressions(LanguageElement ifTarget, LanguageElement elseTarget, InstructionProcessor processor) {
			// Inversion happens before the branches are read and changes this node for every later
			// call.
			InverseIfNeed(ifTarget, elseTarget);
			If ifElement = _Element as If;
			Expression condition = ifElement == null ? null : ifElement.Condition as Expression;
			if(condition == null)
				return null;
			bool ifResult = TargetsAreEqual(_IfBranchTarget, ifTarget);
			bool elseResult = TargetsAreEqual(_ElseBranchTarget, elseTarget);
			condition = processor.SmartClone((Expression)condition) as Expression;
			if(ifResult && elseResult)
				return new List<Expression> { condition };
			// Leaf children return null from the recursion because they have no If condition.
			if(_IfBranchTarget == null || _ElseBranchTarget == null)
				return null;
			List<Expression> ifBranchConditions = _IfBranchTarget.GetIfTargetExpressions(ifTarget, elseTarget, processor);
			List<Expression> elseBranchConditions = _ElseBranchTarget.GetIfTargetExpressions(ifTarget, elseTarget, processor);
			List<Expression> result = new List<Expression>();
			if(ifBranchConditions != null) {
				foreach(Expression e in ifBranchConditions) {
					result.Add(OptimizeHelper.CreateLogicalOperation(processor.SmartClone(condition) as Expression, LogicalOperator.And, e));
				}
			}
			else if(ifResult)
				result.Add(condition);
			// The else-side paths need the negated test, left unsimplified here.
			condition = OptimizeHelper.ReverseConditionUnsimplified(condition);
			if(elseBranchConditions != null) {
				foreach(Expression e in elseBranchConditions) {
					result.Add(OptimizeHelper.CreateLogicalOperation(processor.SmartClone(condition) as Expression, LogicalOperator.And, e));
				}
			}
			if(result.Count > 0)
				return result;
			return null;
		}
		/// <summary>
		/// Example: root a with if to node b (if X, else Y) and else X, targets X and Y. The root
		/// inverts to !a with X on the if side, giving [!a, !!a &amp;&amp; b], then !a || (!!a
		/// &amp;&amp; b).
		/// </summary>
		public static Expression GetCondition(ConditionTree root, LanguageElement ifTarget, LanguageElement elseTarget, InstructionProcessor processor) {
			List<Expression> result = root.GetIfTargetExpressions(ifTarget, elseTarget, processor);
			if(result == null || result.Count == 0)
				return null;
			Expression condition = result[0];
			for(int i = 1; i < result.Count; i++) {
				condition = OptimizeHelper.CreateLogicalOperation(condition, LogicalOperator.Or, result[i]);
			}
			return condition;
		}
		public static Expression GetConditionSimplified(ConditionTree root, LanguageElement ifTarget, LanguageElement elseTarget, InstructionProcessor processor) {
			Expression condition = GetCondition(root, ifTarget, elseTarget, processor);
			if(condition == null)
				return null;
			return LogicalExpressionSimplifier.Simplify(condition, processor);
		}
		/// <summary>
		/// When a child's element matches oldElement, the whole child subtree is replaced and not
		/// searched further. The root's own element is never compared.
		/// </summary>
		public void Replace(LanguageElement oldElement, ConditionTree newTree) {
			if(_IfBranchTarget != null) {
				if(TargetsAreEqual(_IfBranchTarget.Element, oldElement))
					_IfBranchTarget = newTree;
				else
					_IfBranchTarget.Replace(oldElement, newTree);
			}
			if(_ElseBranchTarget != null) {
				if(TargetsAreEqual(_ElseBranchTarget.Element, oldElement))
					_ElseBranchTarget = newTree;
				else
					_ElseBranchTarget.Replace(oldElement, newTree);
			}
		}
		public ConditionTree(LanguageElement element) {
			_Element = element;
		}
		public LanguageElement Element {
			get { return _Element; }
			set { _Element = value; }
		}
		public ConditionTree IfBranchTarget {
			get { return _IfBranchTarget; }
			set { _IfBranchTarget = value; }
		}
		public ConditionTree ElseBranchTarget {
			get { return _ElseBranchTarget; }
			set { _ElseBranchTarget = value; }
		}
	}
}
