/*
 * Walks a MultiSelect's Selections list in order, yielding only the PartialSelection entries whose
 * element type fits a requested LanguageElementType, and supplies a comparer that orders
 * selections by where their ranges begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core.MultiSelect
{
	public class MultiSelectEnumerator : IEnumerator
	{
		private readonly LanguageElementType _ElementType;
		private readonly MultiSelect _MultiSelect;
		private PartialSelection _Current;
		/// <summary>
		/// Position in Selections; Reset sets it to -1 so the first MoveNext reads index 0.
		/// </summary>
		private int _Index;

		public MultiSelectEnumerator(MultiSelect multiSelect, LanguageElementType elementType)
		{
			_MultiSelect = multiSelect;
			_ElementType = elementType;
			Reset();
		}

		public object Current
		{
			get { return _Current; }
		}

		public bool MoveNext()
		{
			do
			{
				_Index++;
				if (_Index >= _MultiSelect.Selections.Count)
				{
					_Current = null;
					return false;
				}

				_Current = _MultiSelect.Selections[_Index];

				if(_ElementType == LanguageElementType.None && !_Current.Generated)
					return true;
				if(_Current.ElementType == _ElementType)
					return true;
				if(_ElementType == LanguageElementType.Method && _Current.ElementType == LanguageElementType.PartialMethod)
					return true;
			} while(_ElementType != LanguageElementType.PartialMethod || _Current.ElementType != LanguageElementType.Method);
		  return true;
		}

		public void Reset()
		{
			_Current = null;
			_Index = -1;
		}
	}

	public class StartPointComparer : IComparer<PartialSelection>
	{
		public int Compare(PartialSelection x, PartialSelection y)
		{
			SourcePoint xStart = x.Range.Top;
			SourcePoint yStart = y.Range.Top;
			return xStart.Line == yStart.Line ? xStart.Offset - yStart.Offset : xStart.Line - yStart.Line;
		}


	}
}
