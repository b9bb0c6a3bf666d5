/*
 * Holds per-parameter preview data for a code extraction and the on-screen marker that shows it.
 * ParamPreviewInfo is a value type holding a parameter name, a direction and four source ranges.
 * ParamPreviewInfoCollection is a typed wrapper over CollectionBase that looks elements up by
 * name. ExtractMethodArrow pairs an underline with a range arrow: the Set methods give them ranges
 * and colors, Show attaches both to a view, and Hide or Invalidate detaches them.
 */
namespace Refactor_Extractions
{
	using System;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.PlugInCore;

	public struct ParamPreviewInfo
	{
		/// <summary>
		/// The default struct value: null name, default ranges and the enum's zero direction, not
		/// the In set by the constructor.
		/// </summary>
		public static ParamPreviewInfo Empty = new ParamPreviewInfo();

		public ParamPreviewInfo(string paramName, SourceRange referenceAbove, SourceRange firstInside, SourceRange lastInside, SourceRange referenceBelow)
		{
			this._ParamName = paramName;
			// Direction always starts as In; callers change it afterwards through the setter.
			this._Direction = ParamDirection.In;
			this._ReferenceAbove = referenceAbove;
			this._FirstInside = firstInside;
			this._LastInside = lastInside;
			this._ReferenceBelow = referenceBelow;
		}
		
		public bool IsEmpty
		{
			// Only the four ranges are checked; the name plays no part.
			get { return _ReferenceAbove.IsEmpty && _FirstInside.IsEmpty && _LastInside.IsEmpty && _ReferenceBelow.IsEmpty; }
		}

		public string ParamName { get { return _ParamName; } }
		public SourceRange ReferenceAbove { get { return _ReferenceAbove; } }
		public SourceRange FirstInside { get { return _FirstInside; } }
		public SourceRange LastInside { get { return _LastInside; } }
		public SourceRange ReferenceBelow { get { return _ReferenceBelow; } }
		/// <summary>
		/// Because this is a struct, setting Direction on a copy, such as a value read from the
		/// collection indexer, leaves the stored element unchanged; write the copy back through the
		/// indexer.
		/// </summary>
		public ParamDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}

		// Member variables
		private string _ParamName;
		private ParamDirection _Direction;
		private SourceRange _ReferenceAbove;
		private SourceRange _FirstInside;
		private SourceRange _LastInside;
		private SourceRange _ReferenceBelow;
	}

	public class ParamPreviewInfoCollection : System.Collections.CollectionBase
	{
		public int Add(ParamPreviewInfo paramPreviewInfo)
		{
			return List.Add(paramPreviewInfo);
		}
		public int IndexOf(string paramName)
		{
			// A linear scan that returns the first element whose name is equal by string equality,
			// or -1 if none is.
			for(int i = 0; i < List.Count; i++)
				if(this[i].ParamName == paramName)
					return i;
			return -1;
		}

		public void Insert(int index, ParamPreviewInfo paramPreviewInfo)
		{
			List.Insert(index, paramPreviewInfo);
		}
		public void Remove(ParamPreviewInfo paramPreviewInfo)
		{
			// The boxed struct is matched by value equality of its fields, and only the first
			// equal element is removed.
			List.Remove(paramPreviewInfo);
		}
		// Returns the ParamPreviewInfo instance contained in the collection
		// at the specified index.
		public ParamPreviewInfo this[int index]
		{
			get { return (ParamPreviewInfo)List[index]; }
			set { List[index] = value; }
		}
	}

	public class ExtractMethodArrow
	{
		public ExtractMethodArrow(TextView textView)
		{
			// Both markers are created here but are drawn only after Show attaches them to a view.
			_Underline = new Underline();
			_RangeArrow = new RangeArrow();
		}
		public void Invalidate()
		{
			Hide();
		}
		public void SetUnderline(SourceRange range, System.Drawing.Color color)
		{
			_Underline.Range = range;
			// Converts the System.Drawing color into the platform color type the markers use.
			_Underline.FillColor = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(color);
		}
		public void SetRangeArrow(SourceRange startRange, SourceRange endRange, System.Drawing.Color color)
		{
			_RangeArrow.StartRange = startRange;
			_RangeArrow.EndRange = endRange;
			_RangeArrow.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(color);
		}
		public void Show(TextView textView)
		{
			_RangeArrow.Add(textView);
			_Underline.Add(textView);
		}
		public void Hide()
		{
			_RangeArrow.Remove();
			_Underline.Remove();
		}
		private Underline _Underline;
		private RangeArrow _RangeArrow;
	}
}
