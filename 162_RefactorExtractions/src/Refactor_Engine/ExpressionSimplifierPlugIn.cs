/*
 * Holds the rule-based and table-based parts of an expression simplifier, plus the CodeRush
 * plug-in that registers one. SimplificationRule subclasses supply IsAvailable and ApplyRule;
 * Apply tries the rule on a whole expression and, failing that, on pairs of operands taken from a
 * chain of one binary operator, while ApplyRecursively simplifies sub-expressions bottom-up before
 * trying the node itself. SimplificationTable keeps BitGroups in rows keyed by group index; Glue
 * merges groups of adjacent rows into a new table and flags the merged inputs, which
 * GetRemainingBitGroups then leaves out. TruthTable keeps separate true and false BitGroup
 * collections. The plug-in registers a MixedSimplifier with ParserServices on initialization and
 * unregisters it on finalization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	/// <summary>
	/// Subclasses decide with IsAvailable whether an expression fits and rewrite it with ApplyRule;
	/// the public Apply methods call IsAvailable first, so ApplyRule is only reached for
	/// expressions it accepted.
	/// </summary>
	public abstract class SimplificationRule
	{
		private bool _Enabled = true;

		protected abstract Expression ApplyRule(Expression expression);

		public abstract bool IsAvailable(Expression expression);

		/// <summary>
		/// A chain counts as associative only with three or more operands, because two operands are
		/// already covered by trying the rule on the whole expression.
		/// </summary>
		private bool IsAssociativeExpression(Expression expression)
		{
			ExpressionCollection parts = this.GetAssociativeExpressionParts(expression);

			return parts != null && parts.Count > 2;
		}

		/// <summary>
		/// The collector fills right to left, so the list is reversed into source order. For
		/// ((a+b)+c) it collects c, then b, then a, and returns [a, b, c]; null entries are dropped
		/// in the reversal.
		/// </summary>
		private ExpressionCollection GetAssociativeExpressionParts(Expression expression)
		{
			ExpressionCollection result = new ExpressionCollection();
			this.GetAssociativeExpressionParts(result, expression);

			if (result is null || result.Count == 0)
				return result;

			ExpressionCollection backOrderResult = new ExpressionCollection();
			for (int i = result.Count - 1; i >= 0; i--)
			{
				if (result[i] != null)
				{
					backOrderResult.Add(result[i]);
				}
			}

			return backOrderResult;
		}

		/// <summary>
		/// The top node's right side is always taken; its operator becomes the one the rest of the
		/// chain must match.
		/// </summary>
		private void GetAssociativeExpressionParts(ExpressionCollection collector, Expression expression)
		{
			if (collector is null || expression is null)
				return;

			if (!(expression is BinaryOperatorExpression))
				return;

			BinaryOperatorExpression expr = (BinaryOperatorExpression)expression;
			if (expr.RightSide != null)
				collector.Add(expr.RightSide);

			this.GetAssociativeExpressionParts(collector, expr.LeftSide, expr.BinaryOperator);
		}

		/// <summary>
		/// Walks down the left spine while the operator matches. A left operand with a different
		/// operator, or a non-binary one, is added whole and ends the walk, so (a*b)+c gives the
		/// parts a*b and c.
		/// </summary>
		private void GetAssociativeExpressionParts(ExpressionCollection collector, Expression expression, BinaryOperatorType op)
		{
			if (collector is null || expression is null)
				return;

			if (!(expression is BinaryOperatorExpression))
			{
				collector.Add(expression);
				return;
			}

			BinaryOperatorExpression expr = (BinaryOperatorExpression)expression;
			if (expr.BinaryOperator != op)
			{
				collector.Add(expr);
				return;
			}

			collector.Add(expr.RightSide);

			this.GetAssociativeExpressionParts(collector, expr.LeftSide, op);
		}

		/// <summary>
		/// Picks the node type by operator family so the rebuilt pair has the same kind of node the
		/// parser would produce; operators not listed give null, which callers treat as "cannot
		/// combine".
		/// </summary>
		private Expression CreateBinaryExpression(Expression left, BinaryOperatorType op, Expression right)
		{
			if (left is null || right is null)
				return null;

			switch (op)
			{
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
				case BinaryOperatorType.Multiply:
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.BitwiseAnd:
				case BinaryOperatorType.BitwiseOr:
				case BinaryOperatorType.ExclusiveOr:
				case BinaryOperatorType.Modulus:
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
					return new BinaryOperatorExpression(left, op, right);
				case BinaryOperatorType.Assign:
					return new AssignmentExpression() { LeftSide = left, BinaryOperator = op, RightSide = right };
				case BinaryOperatorType.LogicalAnd:
				case BinaryOperatorType.LogicalOr:
				case BinaryOperatorType.LogicalXOr:
				case BinaryOperatorType.ConditionalAnd:
				case BinaryOperatorType.ConditionalOr:
					return new LogicalOperation(left, LogicalOperator.None, right) { BinaryOperator = op };
				case BinaryOperatorType.Equality:
				case BinaryOperatorType.Inequality:
				case BinaryOperatorType.Less:
				case BinaryOperatorType.LessOrEqual:
				case BinaryOperatorType.More:
				case BinaryOperatorType.MoreOrEqual:
				case BinaryOperatorType.TypeCheck:
					return new RelationalOperation(left, RelationalOperator.None, right) { BinaryOperator = op };
				default:
					return null;
			}
		}

		/// <summary>
		/// Folds the parts from the left, so [a, b, c] becomes ((a op b) op c), the same shape
		/// GetAssociativeExpressionParts takes apart; null parts are skipped.
		/// </summary>
		private Expression CreateBinaryExpression(ExpressionCollection parts, BinaryOperatorType op)
		{
			if (parts is null || parts.Count == 0)
				return null;

			Expression result = null;
			for (int i = 0, count = parts.Count; i < count; i++)
			{
				Expression part = parts[i];
				if (part != null)
				{
					if (result is null)
					{
						result = part;
						continue;
					}

					result = this.CreateBinaryExpression(result, op, part);
				}
			}

			return result;
		}

		/// <summary>
		/// Merges at most one pair per call. For [a, b, c] where only (a op c) fits the rule, i=0,
		/// j=1 fails, j=2 succeeds, the list becomes [r, b] and the result is (r op b); the merged
		/// value takes the first operand's place.
		/// </summary>
		private Expression ApplyForAssociativeExpression(Expression expression, out bool wasApplied)
		{
			wasApplied = false;

			if (!(expression is BinaryOperatorExpression))
				return expression;
			BinaryOperatorType BinOp = ((BinaryOperatorExpression)expression).BinaryOperator;

			ExpressionCollection associativeExpressionParts = this.GetAssociativeExpressionParts(expression);
			// The pairs and the rebuilt chain are built from the DeepClone result rather than from
			// the parts of the input tree.
			associativeExpressionParts = associativeExpressionParts.DeepClone() as ExpressionCollection;

			// it's enough simple for simplifying
			if (associativeExpressionParts is null || associativeExpressionParts.Count <= 2)
				return expression;

			Expression result = null;
			int indexOfFist = -1;
			int indexOfSecond = -1;

			// Pairs are tried in order of i, then j, and the first pair whose ApplyRule returns
			// non-null wins.
			for (int i = 0; i < associativeExpressionParts.Count - 1; i++)
			{
				for (int j = i + 1; j < associativeExpressionParts.Count; j++)
				{
					Expression part1 = associativeExpressionParts[i];
					Expression part2 = associativeExpressionParts[j];
					if (part1 != null && part2 != null)
					{
						Expression test = this.CreateBinaryExpression(part1, BinOp, part2);
						if (test != null && this.IsAvailable(test))
						{
							result = this.ApplyRule(test);

							if (result != null)
							{
								indexOfSecond = j;
								break;
							}
						}
					}
				}

				// Stops the outer loop as soon as the inner loop found a result, so indexOfFist
				// and indexOfSecond refer to the same successful pair.
				if (result != null)
				{
					indexOfFist = i;
					break;
				}
			}
			if (result is null)
				return expression;

			if ((indexOfFist < 0) || (indexOfSecond < 0))
				return expression;

			// The first index is replaced before the second is removed; since j is always greater
			// than i, the removal does not shift the slot just written.
			associativeExpressionParts[indexOfFist] = result;
			associativeExpressionParts.RemoveAt(indexOfSecond);

			// Callers that use the wasApplied flag see true here because a pair was merged.
			wasApplied = true;
			return this.CreateBinaryExpression(associativeExpressionParts, BinOp);
		}

		protected bool IsPrimitive(Expression expression)
		{
			return expression is PrimitiveExpression;
		}

		/// <summary>
		/// Gives null for anything that is not a PrimitiveExpression, so null here cannot tell a
		/// non-primitive from a primitive whose TestValue is null.
		/// </summary>
		protected object GetPrimitiveValue(Expression expression)
		{
			PrimitiveExpression p = expression as PrimitiveExpression;
			if (p is null)
				return null;

			return p.TestValue;
		}

		/// <summary>
		/// Parentheses are unwrapped recursively, so ((true)) still counts as a boolean literal.
		/// </summary>
		protected bool IsBoolPrimitive(Expression expression)
		{
			if (expression is null)
				return false;

			ParenthesizedExpression parenthExp = expression as ParenthesizedExpression;
			if (parenthExp != null)
			{
				return IsBoolPrimitive(parenthExp.Expression);
			}

			PrimitiveExpression test = expression as PrimitiveExpression;
			if (test is null)
				return false;

			return test.IsBooleanLiteral;
		}

		/// <summary>
		/// Returns true only for a boolean literal whose PrimitiveValue is the bool true, looking
		/// through any number of parentheses.
		/// </summary>
		protected bool IsTrueLiteral(Expression expression)
		{
			if (expression is null)
				return false;

			ParenthesizedExpression parenthExp = expression as ParenthesizedExpression;
			if (parenthExp != null)
			{
				return IsTrueLiteral(parenthExp.Expression);
			}

			PrimitiveExpression test = expression as PrimitiveExpression;
			if (test is null)
				return false;
			if (!test.IsBooleanLiteral)
				return false;
			if (!(test.PrimitiveValue is bool))
				return false;

			return ((bool)test.PrimitiveValue);
		}

		/// <summary>
		/// Mirrors IsTrueLiteral: returns true only for a boolean literal holding false, and false
		/// for null, non-literal or non-bool input.
		/// </summary>
		protected bool IsFalseLiteral(Expression expression)
		{
			if (expression is null)
				return false;

			ParenthesizedExpression parenthExp = expression as ParenthesizedExpression;
			if (parenthExp != null)
			{
				return IsFalseLiteral(parenthExp.Expression);
			}

			PrimitiveExpression test = expression as PrimitiveExpression;
			if (test is null)
				return false;
			if (!test.IsBooleanLiteral)
				return false;
			if (!(test.PrimitiveValue is bool))
				return false;

			return !((bool)test.PrimitiveValue);
		}

		public virtual Expression Apply(Expression expression)
		{
			bool deny;
			return this.Apply(expression, out deny);
		}

		/// <summary>
		/// wasApplied is set to true whenever the rule accepted the whole expression, even if
		/// ApplyRule returns it unchanged; the pairwise path reports only an actual merge.
		/// </summary>
		public virtual Expression Apply(Expression expression, out bool wasApplied)
		{
			wasApplied = false;
			Expression result = expression;

			if (!this.IsAvailable(expression))
			{
				if (!this.IsAssociativeExpression(result))
					return result;

				return this.ApplyForAssociativeExpression(result, out wasApplied);
			}

			wasApplied = true;
			return ApplyRule(result);
		}

		public virtual Expression ApplyRecursively(Expression expression)
		{
			bool deny;
			return this.ApplyRecursively(expression, out deny);
		}

		/// <summary>
		/// Children are simplified first, then the node itself, so a rule sees already simplified
		/// operands.
		/// </summary>
		public virtual Expression ApplyRecursively(Expression expression, out bool wasApplied)
		{
			wasApplied = false;
			if (expression is null)
				return null;

			Expression result = expression;

			ExpressionCollection subExpressions = ExpressionUtils.GetSubExpressions(result);
			for (int i = 0; i < subExpressions.Count; i++)
			{
				Expression sub = subExpressions[i];
				Expression simple = null;
				// The out flag is passed only until it turns true; passing it again would reset it
				// to false in the callee and lose an earlier change.
				if (!wasApplied)
				{
					simple = this.ApplyRecursively(sub, out wasApplied);
				}
				else
				{
					simple = this.ApplyRecursively(sub);
				}
				// A change is detected by reference, so a rule that returns the same instance
				// counts as no change and the tree is not touched.
				if ((object)simple != (object)sub)
				{
					wasApplied = true;
					ExpressionUtils.ReplaceSubExpression(result, sub, simple);
				}

			}

			// Same flag rule as for children: once any child changed, the node itself is tried
			// through the overload without the flag.
			if (!wasApplied)
			{
				result = this.Apply(result, out wasApplied);
			}
			else
			{
				result = this.Apply(result);
			}

			return result;
		}

		public virtual bool Enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled != value)
				{
					_Enabled = value;
				}
			}
		}
	}

	/// <summary>
	/// Rows are keyed by the group index each BitGroup reports, and Glue only combines rows that
	/// are adjacent in sorted key order.
	/// </summary>
	public class SimplificationTable
	{
		private Hashtable _Table;

		public SimplificationTable()
		{
			this._Table = new Hashtable();
		}

		/// <summary>
		/// Gets the row for an index, creating and storing an empty one on first request, so
		/// AddTruthBitGroup never sees a missing row.
		/// </summary>
		private BitGroupCollection RequestEntry(int index)
		{
			if (this._Table.Contains(index))
			{
				return (BitGroupCollection)this._Table[index];
			}

			BitGroupCollection result = new BitGroupCollection();
			this._Table.Add(index, result);

			return result;
		}

		private void AddTruthBitGroup(int entryIndex, BitGroup group)
		{
			this.RequestEntry(entryIndex).Add(group);
		}

		/// <summary>
		/// Both groups need the same Count, and their Patterns must match unless the first has
		/// none. Example with no patterns: bits 0101 and 0111 give dashes 0101 and 0111 and diff
		/// 0010; if diff passes the LongBitTable check, the result has patterns 0010 and bits 0101
		/// &amp; ~0010 = 0101.
		/// </summary>
		private BitGroup GlueBitGroups(BitGroup firstGroup, BitGroup secondGroup)
		{
			if (firstGroup is null || secondGroup is null)
				return null;
			if (firstGroup.Count != secondGroup.Count)
				return null;

			if ((firstGroup.Patterns != 0) && (firstGroup.Patterns != secondGroup.Patterns))
				return null;

			long bits1 = firstGroup.Bits;
			long patterns1 = firstGroup.Patterns;

			long bits2 = secondGroup.Bits;
			long patterns2 = secondGroup.Patterns;

			// collect dashes
			long dashes1 = ((bits1 & ~patterns1));
			long dashes2 = ((bits2 & ~patterns2));
			long diff = dashes1 ^ dashes2;

			// Now check for check for one bit differense
			if (!LongBitTable.Contains(diff))
				return null;

			// Add new Dashes to exist dashes
			long resultPatterns = (patterns1 | diff);

			// result bits
			return new BitGroup(bits1 & ~resultPatterns, resultPatterns, (Byte)firstGroup.Count);
		}

		/// <summary>
		/// Tries every pair across the two rows and flags both members of each merged pair through
		/// WasGlued, which changes the input groups themselves. Results are kept once per (Bits,
		/// Patterns) key through the nested hashtables, since different pairs can merge into the
		/// same group.
		/// </summary>
		private BitGroupCollection GlueRows(BitGroupCollection firstRow, BitGroupCollection secondRow)
		{
			if (firstRow is null || secondRow is null)
				return null;

			Hashtable table = new Hashtable();
			BitGroupCollection resultList = new BitGroupCollection();
			Hashtable htt = null;
			object result = null;

			for (int i = firstRow.Count - 1; i >= 0; i--)
			{
				BitGroup bg1 = firstRow[i];
				for (int j = secondRow.Count - 1; j >= 0; j--)
				{
					BitGroup bg2 = secondRow[j];

					BitGroup bgr = this.GlueBitGroups(bg1, bg2);
					if (bgr != null)
					{
						// mark this groups as was glued
						bg1.WasGlued = true;
						bg2.WasGlued = true;

						long idx = bgr.Bits;
						long patt = bgr.Patterns;

						result = table[idx];
						if (result is null)
						{
							resultList.Add(bgr);
							htt = new Hashtable();
							table.Add(idx, htt);
							htt.Add(patt, bgr);
						}
						else
						{
							htt = (Hashtable)result;
							result = htt[patt];
							if (result is null)
							{
								resultList.Add(bgr);
								htt.Add(patt, bgr);
							}
						}
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// A null group is rejected with an exception here, while AddTruthBitRow ignores a null
		/// row.
		/// </summary>
		public void AddTruthBitGroup(BitGroup group)
		{
			if (group is null)
				throw new ArgumentNullException("group");

			this.AddTruthBitGroup(group.GetGroupIndex(), group);
		}

		public void AddTruthBitRow(BitGroupCollection row)
		{
			if (row is null)
				return;

			for (int i = 0; i < row.Count; i++)
			{
				this.AddTruthBitGroup(row[i]);
			}
		}

		public BitGroupCollection GetTruthBitRow(int index)
		{
			if (this._Table.ContainsKey(index))
				return (BitGroupCollection)this._Table[index];
			else
				return null;
		}

		/// <summary>
		/// Keys come back in ascending order, which gives Glue its order of adjacent rows.
		/// </summary>
		public int[] GetTableIndices()
		{
			ICollection keys = this._Table.Keys;
			ArrayList array = new ArrayList();
			foreach (int index in keys)
			{
				array.Add(index);
			}
			array.Sort(Comparer.Default);

			int[] resultArray = new int[array.Count];
			array.CopyTo(resultArray, 0);

			return resultArray;
		}

		/// <summary>
		/// Pairs each row with the next key in sorted order, which need not be the next integer.
		/// Returns null when nothing merged, including for tables with fewer than two rows, so a
		/// caller can repeat Glue until it gets null.
		/// </summary>
		public SimplificationTable Glue()
		{
			SimplificationTable result = new SimplificationTable();
			bool wasGlued = false;

			int[] indices = GetTableIndices();
			for (int i = 0; i < indices.Length - 1; i++)
			{
				BitGroupCollection arr1 = this._Table[indices[i]] as BitGroupCollection;
				BitGroupCollection arr2 = this._Table[indices[i + 1]] as BitGroupCollection;
				if (arr1 is null || arr2 is null)
					return null;

				BitGroupCollection glued = GlueRows(arr1, arr2);
				if (glued != null && glued.Count > 0)
				{
					wasGlued = true;
					result.AddTruthBitRow(glued);
				}
			}

			if (wasGlued)
				return result;
			else
				return null;
		}

		/// <summary>
		/// Only meaningful after Glue has run on this table, because the WasGlued flags it reads
		/// are set by GlueRows; groups come out in ascending row order.
		/// </summary>
		public BitGroupCollection GetRemainingBitGroups()
		{
			BitGroupCollection result = new BitGroupCollection();

			int[] indices = this.GetTableIndices();
			for (int i = 0; i < indices.Length; i++)
			{
				BitGroupCollection arr1 = this._Table[indices[i]] as BitGroupCollection;

				for (int j = 0; j < arr1.Count; j++)
				{
					BitGroup group = arr1[j];
					if (!group.WasGlued)
						result.Add(group);
				}
			}

			return result;
		}
	}

	/// <summary>
	/// The true and false collections are created once in the constructor and exposed by reference,
	/// so callers fill them directly through the properties.
	/// </summary>
	public class TruthTable
	{
		private BitGroupCollection _TrueSubDomain;
		private BitGroupCollection _FalseSubDomain;

		public TruthTable()
		{
			_TrueSubDomain = new BitGroupCollection();
			_FalseSubDomain = new BitGroupCollection();
		}

		public long[] GetTrueDomainArray()
		{
			return TrueSubDomain.ToLongArray();
		}

		public long[] GetFalseDomainArray()
		{
			return FalseSubDomain.ToLongArray();
		}

		#region Properties
		/// <summary>
		/// Counts groups in both sub-domains together; it is the sum of the two collection sizes,
		/// not a count of variables.
		/// </summary>
		public long DomainLength
		{
			get { return TrueDomainLength + FalseDomainLength; }
		}

		public long TrueDomainLength
		{
			get { return TrueSubDomain.Count; }
		}

		public long FalseDomainLength
		{
			get { return FalseSubDomain.Count; }
		}

		public BitGroupCollection TrueSubDomain
		{
			get { return _TrueSubDomain; }
		}

		public BitGroupCollection FalseSubDomain
		{
			get { return _FalseSubDomain; }
		}
		#endregion Properties
	}

	public class ExpressionSimplifierPlugIn : StandardPlugIn
	{
		private DevExpress.CodeRush.StructuralParser.IExpressionSimplifier _Simplifier;

		private System.ComponentModel.Container components = null;

		public ExpressionSimplifierPlugIn()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Registration runs after the base initialization and creates the simplifier on first use
		/// through the Simplifier property.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			this.RegisterSimlifier();
		}

		private IExpressionSimplifier CreateSimplifier()
		{
			return new MixedSimplifier();
		}

		private void RegisterSimlifier()
		{
			if (this.Simplifier != null)
				ParserServices.RegisterExpressionSimplifier(this.Simplifier);
		}

		/// <summary>
		/// Unregistering does not pass the instance, so it removes whatever simplifier is
		/// registered with ParserServices at that point.
		/// </summary>
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
			this.UnRegisterSimplifier();
		}


		private void UnRegisterSimplifier()
		{
			ParserServices.UnregisterExpressionSimplifier();
		}

		/// <summary>
		/// Creates the MixedSimplifier lazily on first read and returns the same instance
		/// afterwards, so registration always uses that one instance.
		/// </summary>
		private IExpressionSimplifier Simplifier
		{
			get
			{
				if (this._Simplifier == null)
				{
					this._Simplifier = this.CreateSimplifier();
				}

				return this._Simplifier;
			}
		}
	}
}
