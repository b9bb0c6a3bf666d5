/*
 * Describes where a variable's value annotation may go. The name range is the preferred and
 * reported range. A wider safe range, computed once in the constructor, covers the declaration on
 * the name's line up to any operator. Other locations merged in can widen the safe range on its
 * first and last lines.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	class VariableLocation : LanguageElementLocation, IMergeableExpressionValueLocation
	{
		private SourceRange _NameRange;
		private SourceRange _MaxSafeRange;
		private List<IExpressionValueLocation> _Merged;

		/// <summary>
		/// The start moves left to the declaration start when that is on the name's line. The end
		/// extends to the declaration end on that line unless the variable is an
		/// InitializedVariable and not a parameter. If an operator lies more than one column past
		/// the end on the same line, the end moves to the column before it: a name ending at 10 and
		/// an operator at 13 give 12.
		/// </summary>
		public VariableLocation(BaseVariable variable) : base(variable)
		{
			_NameRange = variable.NameRange;
			SourceRange range = variable.Range;
			SourcePoint start = _NameRange.Start;
			if (range.Start.Line == start.Line
				&& range.Start.Offset < start.Offset)
				start = range.Start;
			SourcePoint end = _NameRange.End;
			bool isFieldWithInitializer = variable is InitializedVariable;
			if (variable.IsParameter || !isFieldWithInitializer)
			{
				if (range.End.Line == end.Line
					&& range.End.Offset > end.Offset)
					end = range.End;
			}
			SourceRange operatorRange = variable.OperatorRange;
			if (operatorRange.Start.Line == end.Line && (operatorRange = variable.OperatorRange).Start.Offset - 1 > end.Offset)
				end = (operatorRange = variable.OperatorRange).Start.OffsetPoint(0, -1);
			_MaxSafeRange = new SourceRange(start, end);
		}

		public SourceRange NameRange
		{
			get { return new SourceRange(_NameRange); }
		}

		#region IExpressionValueLocation Members

		public SourceRange PreferredRange
		{
			get { return new SourceRange(_NameRange); }
		}

		public SourceRange SafeRange
		{
			get
			{
				// Merged ranges stretch offsets only on lines they share with the stored range.
				// One starting on the same line at 4 lowers a start of 8 to 4, while one ending on
				// a different line leaves the end alone.
				if (_Merged == null || _Merged.Count == 0)
					return new SourceRange(_MaxSafeRange);
				int mergedStartOffset = _MaxSafeRange.Start.Offset;
				int mergedEndOffset = _MaxSafeRange.End.Offset;
				foreach (IExpressionValueLocation merged in _Merged)
				{
					SourceRange safeMergedRange = merged.SafeRange;
					if (safeMergedRange.Start.Line == _MaxSafeRange.Start.Line)
						mergedStartOffset = Math.Min(mergedStartOffset, safeMergedRange.Start.Offset);
					if (safeMergedRange.End.Line == _MaxSafeRange.End.Line)
						mergedEndOffset = Math.Max(mergedEndOffset, safeMergedRange.End.Offset);
				}
				return new SourceRange(_MaxSafeRange.Start.Line, mergedStartOffset, _MaxSafeRange.End.Line, mergedEndOffset);
			}
		}

		public SourceRange VariableDeclarationRange
		{
			get { return new SourceRange(_NameRange); }
		}

		#endregion IExpressionValueLocation Members

		#region LanguageElementLocation Members

		public override SourceRange Range
		{
			get { return new SourceRange(_NameRange); }
		}

		#endregion LanguageElementLocation Members

		#region INodeLocation Members

		/// <summary>
		/// Binds the base first and the two own ranges after it, and unbinding runs in the reverse
		/// order; merged locations are not bound here.
		/// </summary>
		public override void BindToCode(IDisposableEditPointFactory editPointFactory)
		{
			base.BindToCode(editPointFactory);
			_NameRange.BindToCode(editPointFactory);
			_MaxSafeRange.BindToCode(editPointFactory);
		}

		public override void UnbindFromCode()
		{
			_NameRange.RemoveAllBindings();
			_MaxSafeRange.RemoveAllBindings();
			base.UnbindFromCode();
		}

		#endregion INodeLocation Members

		#region IMergeableExpressionLocation Members

		/// <summary>
		/// Null is ignored and the list is created on first use; a location added twice is kept
		/// twice.
		/// </summary>
		public void Merge(IExpressionValueLocation other)
		{
			if (other == null)
				return;
			if (_Merged == null)
				_Merged = new List<IExpressionValueLocation>();
			_Merged.Add(other);
		}

		#endregion IMergeableExpressionLocation Members
	}
}
