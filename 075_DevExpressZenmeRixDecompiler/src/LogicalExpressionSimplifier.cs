/*
 * Simplifies a logical expression tree by swapping each leaf operand for a one-letter name,
 * rewriting the resulting skeleton with a list of rules until no rule changes it, and then putting
 * copies of the original operands back. Simplify wraps the input in a fake ParenthesizedExpression
 * so the root can be replaced like any other child. BuildMnemonics flattens the tree through
 * parentheses and logical operations, and RegisterMnemonicIfNeed gives equal leaves the same name
 * and negated leaves the inverted name. ApplyRules then runs to a fixed point, and
 * ReplaceMnemonics restores the operands. The structural IsEqual and IsReversedTo helpers ignore
 * parentheses and treat mirrored comparisons as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.AssemblyResolver;
using System.Reflection.Emit;
namespace DevExpress.ZenmeRix.Decompiler {
	partial class LogicalExpressionSimplifier {
		/// <summary>
		/// When false, Simplify returns its input untouched and builds no simplifier.
		/// </summary>
		static bool _Enabled = true;
		List<ISimplifyExpressionRule> _Rules;
		InstructionProcessor _Processor;
		SimplifierOptions _Options;
		/// <summary>
		/// Maps each generated name to the leaf expression it stands for; filled by BuildMnemonics
		/// and read back by ReplaceMnemonics within one simplifier instance.
		/// </summary>
		Dictionary<string, Expression> _Mnemonics;
		/// <summary>
		/// Built on first access, so Options must already be set by the time any rule is needed.
		/// </summary>
		List<ISimplifyExpressionRule> Rules {
			get {
				if(_Rules == null)
					RegisterRules();
				return _Rules;
			}
		}
		Dictionary<string, Expression> Mnemonics {
			get {
				return _Mnemonics ?? (_Mnemonics = new Dictionary<string, Expression>());
			}
		}
		public LogicalExpressionSimplifier(InstructionProcessor processor, SimplifierOptions options) {
			_Processor = processor;
			_Options = options;
		}
		public InstructionProcessor Processor {
			get { return _Processor; }
		}
		public SimplifierOptions Options {
			get { return _Options; }
		}
		/// <summary>
		/// ApplyRules tries rules in this list order, so the parentheses rule always gets the first
		/// chance at a node; the middle group is skipped entirely when OnlyParens is set, and
		/// absorption and distributivity depend on their own flags.
		/// </summary>
		void RegisterRules() {
			_Rules = new List<ISimplifyExpressionRule>();
			_Rules.Add(new SimplifyParenthesRule(this));
			if(Options.EnableAbsorptionRule)
				_Rules.Add(new AbsorptionRule(this));
			if(!Options.OnlyParens) {
				_Rules.Add(new CNFtoDNFRule(this));
				_Rules.Add(new RemoveDuplicatesRule(this));
				_Rules.Add(new ReplaceByConstantRule(this));
                _Rules.Add(new RemoveRedundantInversionRule(this));
                _Rules.Add(new RemoveRedundantConstantRule(this));
			}
			if(Options.EnableDistributivityRule)
				_Rules.Add(new DistributivityRule(this));
		}
		/// <summary>
		/// Stops at the first child that was rewritten, because the rule has changed the tree; the
		/// caller then starts a fresh pass instead of continuing over a list that may have changed.
		/// </summary>
		bool ApplyRules(NodeList nodes) {
			foreach(var node in nodes) {
				Expression expression = node as Expression;
				if(expression == null)
					continue;
				if(ApplyRules(expression))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Works bottom-up: children in Nodes and then DetailNodes are tried before any rule sees
		/// the scope itself, and at most one rewrite happens per call.
		/// </summary>
		bool ApplyRules(Expression scope) {
			if(ApplyRules(scope.Nodes))
				return true;
			if(ApplyRules(scope.DetailNodes))
				return true;
			foreach(var rule in Rules) {
				if(!rule.Enabled)
					continue;
				if(rule.Apply(scope))
					return true;
			}
			return false;
		}
		internal static void ThrowAboutExclude() {
			throw new Exception("Can't exclude expression");
		}
		internal static void ThrowAboutReplace() {
			throw new Exception("Can't replace");
		}
		/// <summary>
		/// Keeps only the operator that PrepareBinaryOperator reports and discards the operands it
		/// extracts.
		/// </summary>
		internal BinaryOperatorType GetBinaryOperatorType(Expression expression) {
			BinaryOperatorType result;
			Expression left, right;
			bool wrappedInParentheses;
			PrepareBinaryOperator(expression, out result, out left, out right, out wrappedInParentheses);
			return result;
		}
		internal BinaryOperatorType GetBinaryOperatorType(Expression expression, out bool wrappedInParentheses) {
            BinaryOperatorType result;
			Expression left, right;
            PrepareBinaryOperator(expression, out result, out left, out right, out wrappedInParentheses);
			return result;
		}
		/// <summary>
		/// Checks DetailNodes before Nodes and returns false when oldElement is not a direct child
		/// of parent. For a binary parent, LeftSide and RightSide are also pointed at the new
		/// element so they stay in step with the node lists.
		/// </summary>
		internal bool Replace(LanguageElement parent, Expression oldElement, Expression newElement) {
			bool result = false;
			if(parent.DetailNodes.Contains(oldElement)) {
				parent.ReplaceDetailNode(oldElement, newElement);
				result = true;
			} else if(parent.Nodes.Contains(oldElement)) {
				parent.ReplaceNode(oldElement, newElement);
				result = true;
			}
			if(!result) {
				return false;
			}
			newElement.SetParent(parent);
			BinaryOperatorExpression binary = parent as BinaryOperatorExpression;
			if(binary == null)
				return true;
			if(binary.LeftSide == oldElement)
				binary.LeftSide = newElement;
			if(binary.RightSide == oldElement)
				binary.RightSide = newElement;
			return true;
		}
		/// <summary>
		/// Two null lists are equal; otherwise counts must match and items are compared pairwise,
		/// with any non-LanguageElement item making the lists unequal.
		/// </summary>
		bool IsEqual(NodeList src, NodeList dest) {
			if(src == null && dest == null)
				return true;
			if(src == null || dest == null || src.Count != dest.Count)
				return false;
			for(int i = 0; i < src.Count; i++) {
				LanguageElement elefr = src[i] as LanguageElement;
				LanguageElement eleto = dest[i] as LanguageElement;
				if(elefr == null || eleto == null)
					return false;
				if(!IsEqual(elefr as Expression, eleto as Expression))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Generic fallback: after stripping parentheses, the element type and name must match, and
		/// then children are compared recursively.
		/// </summary>
		bool IsEqual(LanguageElement src, LanguageElement dest) {
            src = OptimizeHelper.ExtractFromParens(src);
            dest = OptimizeHelper.ExtractFromParens(dest);
            if (src == null || dest == null)
                return false;
			if(src.ElementType != dest.ElementType || src.Name != dest.Name)
				return false;
			return IsEqual(src.Nodes, dest.Nodes) && IsEqual(src.DetailNodes, dest.DetailNodes);
		}
		/// <summary>
		/// Names must match; two missing qualifiers count as equal, otherwise the qualifiers are
		/// compared recursively.
		/// </summary>
		bool IsEqual(ReferenceExpressionBase src, ReferenceExpressionBase dest) {
			if(src == null || dest == null)
				return false;
			if(src.Name != dest.Name)
				return false;
			if(src.Qualifier == null && dest.Qualifier == null)
				return true;
			return IsEqual(src.Qualifier, dest.Qualifier);
		}
		/// <summary>
		/// Name, primitive type and value must all match; two null values are equal, and a null
		/// source value against a non-null one is not.
		/// </summary>
		bool IsEqual(PrimitiveExpression src, PrimitiveExpression dest) {
			if(src == null || dest == null)
				return false;
			if(src.Name != dest.Name || src.PrimitiveType != dest.PrimitiveType)
				return false;
			if(src.PrimitiveValue == null && dest.PrimitiveValue == null)
				return true;
			if(src.PrimitiveValue == null)
				return false;
			return src.PrimitiveValue.Equals(dest.PrimitiveValue);
		}
		/// <summary>
		/// Operands with the same operator must match position by position; operators that are
		/// mirrors of each other must match swapped. For example, a &lt; b equals b &gt; a.
		/// </summary>
		bool IsEqual(BinaryOperatorExpression src, BinaryOperatorExpression dest) {
			if(src == null || dest == null)
				return false;
			BinaryOperatorType leftOpType, rightOpType;
			Expression leftLeft, leftRight, rightLeft, rightRight;
			bool leftWrappedInParentheses, rightWrappedInParentheses;
			PrepareBinaryOperator(src, out leftOpType, out leftLeft, out leftRight, out leftWrappedInParentheses);
			PrepareBinaryOperator(dest, out rightOpType, out rightLeft, out rightRight, out rightWrappedInParentheses);
			if(leftOpType == BinaryOperatorType.Unknown || rightOpType == BinaryOperatorType.Unknown)
				return false;
			if(leftOpType == rightOpType)
				return IsEqual(leftLeft, rightLeft) && IsEqual(leftRight, rightRight);
			return GetMirrored(leftOpType) == rightOpType && IsEqual(leftLeft, rightRight) && IsEqual(leftRight, rightLeft);
		}
		/// <summary>
		/// Tries reference, primitive and binary comparison in that order after stripping
		/// parentheses; a false result from the reference or primitive check falls through to the
		/// later checks.
		/// </summary>
		internal bool IsEqual(Expression src, Expression dest) {
			src = OptimizeHelper.ExtractFromParens(src) as Expression;
			dest = OptimizeHelper.ExtractFromParens(dest) as Expression;
            if (src == null || dest == null)
                return false;
			if(IsEqual(src as ReferenceExpressionBase, dest as ReferenceExpressionBase))
				return true;
			if(IsEqual(src as PrimitiveExpression, dest as PrimitiveExpression))
				return true;
			if(src is BinaryOperatorExpression && dest is BinaryOperatorExpression)
				return IsEqual((BinaryOperatorExpression)src, (BinaryOperatorExpression)dest);
			return IsEqual((LanguageElement)src, (LanguageElement)dest);
		}
		/// <summary>
		/// True only when exactly one side is the inversion of the other: !a against a is true,
		/// while !a against !a is false, because a is compared with !a.
		/// </summary>
		bool CheckInversion(Expression src, Expression dest) {
			LogicalInversion invsrc = src as LogicalInversion;
			LogicalInversion invdest = dest as LogicalInversion;
			if(invsrc == null && invdest == null)
				return false;
			if(invsrc != null && IsEqual(invsrc.FirstDetail as Expression, dest))
				return true;
			if(invdest != null && IsEqual(src, invdest.FirstDetail as Expression))
				return true;
			return false;
		}
		/// <summary>
		/// Flips the direction of a comparison but keeps its strictness, so &gt; becomes &lt;
		/// rather than &lt;=; equality and Use pairs swap with their opposites, and any other
		/// operator gives Unknown.
		/// </summary>
		internal BinaryOperatorType GetReversed(BinaryOperatorType src) {
			switch(src) {
				case BinaryOperatorType.ValueEquality:
					return BinaryOperatorType.ValueInequality;
				case BinaryOperatorType.ValueInequality:
					return BinaryOperatorType.ValueEquality;
				case BinaryOperatorType.GreaterThan:
					return BinaryOperatorType.LessThan;
				case BinaryOperatorType.LessThan:
					return BinaryOperatorType.GreaterThan;
				case BinaryOperatorType.LessThanOrEqual:
					return BinaryOperatorType.GreaterThanOrEqual;
				case BinaryOperatorType.GreaterThanOrEqual:
					return BinaryOperatorType.LessThanOrEqual;
				case BinaryOperatorType.Use:
					return BinaryOperatorType.NotUse;
				case BinaryOperatorType.NotUse:
					return BinaryOperatorType.Use;
				default:
					return BinaryOperatorType.Unknown;
			}
		}
		/// <summary>
		/// Checks in both directions, so the answer does not depend on argument order.
		/// </summary>
		bool IsReversedTo(BinaryOperatorType srcOpType, BinaryOperatorType destOpType) {
			return (GetReversed(srcOpType) == destOpType || srcOpType == GetReversed(destOpType));
		}
		/// <summary>
		/// Gives the operator that says the same thing with its operands swapped: a &gt; b is b
		/// &lt; a, while == and != are unchanged; any other operator gives Unknown, so swapped
		/// matching fails for it.
		/// </summary>
		BinaryOperatorType GetMirrored(BinaryOperatorType src) {
			switch(src) {
				case BinaryOperatorType.ValueEquality:
				case BinaryOperatorType.ValueInequality:
					return src;
				case BinaryOperatorType.GreaterThan:
					return BinaryOperatorType.LessThan;
				case BinaryOperatorType.LessThan:
					return BinaryOperatorType.GreaterThan;
				case BinaryOperatorType.LessThanOrEqual:
					return BinaryOperatorType.GreaterThanOrEqual;
				case BinaryOperatorType.GreaterThanOrEqual:
					return BinaryOperatorType.LessThanOrEqual;
				default:
					return BinaryOperatorType.Unknown;
			}
		}
		/// <summary>
		/// Gives the logical complement, so !(a &gt; b) is a &lt;= b; unlike GetReversed,
		/// strictness flips along with direction.
		/// </summary>
		BinaryOperatorType GetNegated(BinaryOperatorType src) {
			switch(src) {
				case BinaryOperatorType.ValueEquality:
					return BinaryOperatorType.ValueInequality;
				case BinaryOperatorType.ValueInequality:
					return BinaryOperatorType.ValueEquality;
				case BinaryOperatorType.GreaterThan:
					return BinaryOperatorType.LessThanOrEqual;
				case BinaryOperatorType.LessThanOrEqual:
					return BinaryOperatorType.GreaterThan;
				case BinaryOperatorType.LessThan:
					return BinaryOperatorType.GreaterThanOrEqual;
				case BinaryOperatorType.GreaterThanOrEqual:
					return BinaryOperatorType.LessThan;
				case BinaryOperatorType.Use:
					return BinaryOperatorType.NotUse;
				case BinaryOperatorType.NotUse:
					return BinaryOperatorType.Use;
				default:
					return BinaryOperatorType.Unknown;
			}
		}
		/// <summary>
		/// Only Boolean literals qualify: true against false is reversed, and two equal literals
		/// are not.
		/// </summary>
		bool IsReversedTo(PrimitiveExpression src, PrimitiveExpression dest) {
			if(src == null || dest == null)
				return false;
			if(src.PrimitiveType != PrimitiveType.Boolean || dest.PrimitiveType != PrimitiveType.Boolean)
				return false;
			return (bool)src.PrimitiveValue != (bool)dest.PrimitiveValue;
		}
		/// <summary>
		/// With the negated operator, the sides must match in place, as in a == b against a != b;
		/// with the negated mirror operator, they must match swapped, as in a &lt; b against
		/// b &lt;= a.
		/// </summary>
		internal bool IsReversedTo(Expression src, Expression dest) {
			src = OptimizeHelper.ExtractFromParens(src) as Expression;
			dest = OptimizeHelper.ExtractFromParens(dest) as Expression;
            if (src == null || dest == null)
                return false;
			// Boolean literals and explicit inversions are checked before comparison operators.
			if(IsReversedTo(src as PrimitiveExpression, dest as PrimitiveExpression))
				return true;
			if(CheckInversion(src, dest))
				return true;
			BinaryOperatorType leftOpType, rightOpType;
			Expression leftLeft, leftRight, rightLeft, rightRight;
			bool leftWrappedInParentheses, rightWrappedInParentheses;
			PrepareBinaryOperator(src, out leftOpType, out leftLeft, out leftRight, out leftWrappedInParentheses);
			PrepareBinaryOperator(dest, out rightOpType, out rightLeft, out rightRight, out rightWrappedInParentheses);
			if(leftOpType == BinaryOperatorType.Unknown || rightOpType == BinaryOperatorType.Unknown)
				return false;
			if(GetNegated(leftOpType) == rightOpType && IsEqual(leftLeft, rightLeft) && IsEqual(leftRight, rightRight))
				return true;
			// Example: for a < b against b <= a, mirroring < gives >, negating that gives <=, and
			// the sides then match swapped.
			return GetNegated(GetMirrored(leftOpType)) == rightOpType && IsEqual(leftLeft, rightRight) && IsEqual(leftRight, rightLeft);
		}
		/// <summary>
		/// Descends through parentheses and logical operations and records every other node as a
		/// leaf, in the order found; each node in the list is cast to Expression.
		/// </summary>
		void CollectExpressions(NodeList nodes, List<Expression> result) {
			if(nodes == null)
				return;
			foreach(Expression exp in nodes) {
				if(exp is ParenthesizedExpression || exp is LogicalOperation)
					CollectExpressions(exp, result);
				else
					result.Add(exp);
			}
		}
		void CollectExpressions(Expression expression, List<Expression> result) {
			if(expression == null)
				return;
			CollectExpressions(expression.Nodes, result);
			CollectExpressions(expression.DetailNodes, result);
		}
		/// <summary>
		/// The first name is "a". With the alphabet of 52, index 52 gives "a1" and index 53 gives
		/// "b1".
		/// </summary>
		string GetNextMnemonicName() {
            string syms =  "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string lastSym = Mnemonics.Count > 0 ? Mnemonics.Keys.Last() : string.Empty;
            if (string.IsNullOrEmpty(lastSym))
                return new string(syms[0], 1);
            // Mnemonic names are taken in order from the 52-letter alphabet by the number of keys
            // already added; past "Z" the letters repeat with a numeric suffix.
            int index = Mnemonics.Count;
            return index < syms.Length ? new string(syms[index], 1) : syms[index % syms.Length] + (index / syms.Length).ToString();
		}
		/// <summary>
		/// Looks for an existing entry that equals the leaf or its negation. If x &gt; 0 is already
		/// registered as a, then x &gt; 0 becomes a and x &lt;= 0 becomes !a; otherwise the leaf
		/// gets the next free name.
		/// </summary>
		Expression RegisterMnemonicIfNeed(Expression expression) {
			foreach(var pair in Mnemonics) {
				if(IsEqual(pair.Value, expression))
					return new ElementReferenceExpression(pair.Key);
				if(IsReversedTo(pair.Value, expression))
					return new LogicalInversion(new ElementReferenceExpression(pair.Key));
			}
			string name = GetNextMnemonicName();
			Mnemonics.Add(name, expression);
			return new ElementReferenceExpression(name);
		}
		/// <summary>
		/// Collects all leaves before replacing any, so the tree is not changed while it is being
		/// walked; a leaf that cannot be replaced in its parent throws.
		/// </summary>
		void BuildMnemonics(Expression expression) {
			List<Expression> exprList = new List<Expression>();
			CollectExpressions(expression, exprList);
			if(exprList.Count == 0)
				return;
			foreach(Expression expr in exprList) {
				Expression replacement = RegisterMnemonicIfNeed(expr);
				if(!Replace(expr.Parent, expr, replacement))
					ThrowAboutReplace();
			}
		}
		/// <summary>
		/// After the rules have run, each leaf is a name or an inversion of a name. For an
		/// inversion, the name is read from its first detail, and the restored copy is reversed
		/// with ReverseConditionUnsimplified.
		/// </summary>
		void ReplaceMnemonics(Expression expression) {
			List<Expression> exprList = new List<Expression>();
			CollectExpressions(expression, exprList);
			if(exprList.Count == 0)
				return;
			foreach(Expression expr in exprList) {
				bool isInversion = expr is LogicalInversion;
				string exprName = expr is LogicalInversion ? ((LogicalInversion)expr).FirstDetail.Name : expr.Name;
				if(!Mnemonics.ContainsKey(exprName)) {
                    throw new Exception(string.Format("Mnemonics doesn't contain '{0}'", exprName));
                } 
				// Cloned because the rules can leave one name at several positions, and each
				// position needs its own node with its own parent.
				Expression replacement = Clone(Mnemonics[exprName], true);
				if(isInversion)
                    replacement = replacement.ReverseConditionUnsimplified();
				if(!Replace(expr.Parent, expr, replacement))
					ThrowAboutReplace();
			}
		}
		/// <summary>
		/// With sync false this is a plain Clone that maps null to null; with sync true it needs a
		/// processor for SmartClone and throws without one.
		/// </summary>
		public Expression Clone(Expression expression, bool sync) {
            if (!sync)
				return expression == null ? null : expression.Clone() as Expression;
			if(_Processor != null) {
				return _Processor.SmartClone(expression) as Expression;
			}
			throw new Exception("Clone without processor");
		}
		public static Expression Simplify(Expression expression, InstructionProcessor processor, SimplifierOptions options) {
			if(!_Enabled)
				return expression;
			LogicalExpressionSimplifier simplifier = new LogicalExpressionSimplifier(processor, options);
			LanguageElement parent = expression.Parent;
			// The fake parenthesized wrapper gives the root a parent, so rules and Replace can
			// rewrite the top expression too.
			ParenthesizedExpression mnemonicExpression = new ParenthesizedExpression(expression);
			try {
				mnemonicExpression.SetFakeFlag(true);
				simplifier.BuildMnemonics(mnemonicExpression);
				do {
				} while(simplifier.ApplyRules(mnemonicExpression.DetailNodes));
				simplifier.ReplaceMnemonics(mnemonicExpression);
            } finally {
				// Runs even when a step throws, so the original parent always receives whatever
				// the wrapper currently holds in place of the input expression.
				if(parent != null) {
					parent.ReplaceDetailNode(expression, mnemonicExpression.Expression);
				}
			}
            return mnemonicExpression.Expression;
		}
		public static Expression Simplify(Expression expression, InstructionProcessor processor) {
            // Runs twice: first with the default options, then with OnlyParens set so the main
            // rule group is skipped, leaving the parentheses rule and distributivity, plus
            // absorption if the new options enable it.
            return Simplify(Simplify(expression, processor, SimplifierOptions.Default), processor, new SimplifierOptions() { OnlyParens = true, EnableDistributivityRule = true });
		}
	}
}
