using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An edit waiting in a document's queue: its range is the text it replaces (empty text for an
	/// insertion). The queued edits of a document are applied together, from the bottom up, so that
	/// no edit moves the text another still has to change.
	/// </summary>
	public abstract class QueuedEdit : LanguageElement
	{
		string _NewCode;
		IDisposableEditPoint _BoundStart;
		IDisposableEditPoint _BoundEnd;

		protected QueuedEdit(SourceRange range, string newCode)
		{
			SetRange(range);
			_NewCode = newCode ?? string.Empty;
		}
		protected QueuedEdit(LanguageElement firstSibling, LanguageElement lastSibling, string newCode)
			: this(new SourceRange(firstSibling.Range.Start, lastSibling.Range.End), newCode)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Unknown; } }

		/// <summary>The text that takes the place of the range.</summary>
		public string NewCode { get { return _NewCode; } }

		/// <summary>Moves the start of the edit; an insertion moves as a whole.</summary>
		public void SetStart(SourcePoint start)
		{
			if (Range.IsPoint)
				SetRange(new SourceRange(start, start));
			else
				SetRange(new SourceRange(start, Range.End < start ? start : Range.End));
		}

		/// <summary>
		/// Makes the edit in the document: the range's text is replaced by the new code, which is
		/// formatted afterwards when asked.
		/// </summary>
		public virtual SourceRange Apply(IDocument document, bool format)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			SourceRange result = document.SetText(Range, _NewCode);
			if (format && !result.IsEmpty && !result.IsPoint)
				result = document.Format(result);
			return result;
		}

		/// <summary>
		/// Pins the range's ends to edit points of the document, so that BoundRange follows the
		/// document's edits, this one included, until RemoveBinding.
		/// </summary>
		public void BindToCode(IDisposableEditPointFactory factory)
		{
			if (factory == null)
				throw new ArgumentNullException("factory");
			RemoveBinding();
			_BoundStart = factory.CreateDisposableEditPoint(Range.Start.Line, Range.Start.Offset);
			_BoundEnd = factory.CreateDisposableEditPoint(Range.End.Line, Range.End.Offset);
		}
		public void RemoveBinding()
		{
			if (_BoundStart != null)
				_BoundStart.Dispose();
			if (_BoundEnd != null)
				_BoundEnd.Dispose();
			_BoundStart = null;
			_BoundEnd = null;
		}
		public bool IsBound { get { return _BoundStart != null; } }
		/// <summary>The range as the bound edit points now see it; the queued range when unbound.</summary>
		public SourceRange BoundRange
		{
			get
			{
				if (_BoundStart == null || _BoundEnd == null)
					return Range;
				return new SourceRange(_BoundStart.Line, _BoundStart.Offset, _BoundEnd.Line, _BoundEnd.Offset);
			}
		}
	}

	/// <summary>A queued replacement of a range's text.</summary>
	public class QueuedReplace : QueuedEdit
	{
		public QueuedReplace(SourceRange range, string newCode) : base(range, newCode) { }
		public QueuedReplace(LanguageElement element, string newCode) : base(element, element, newCode) { }
		public QueuedReplace(LanguageElement firstSibling, LanguageElement lastSibling, string newCode)
			: base(firstSibling, lastSibling, newCode) { }
	}

	/// <summary>A queued deletion of a range's text.</summary>
	public class QueuedDelete : QueuedEdit
	{
		public QueuedDelete(SourceRange range) : base(range, string.Empty) { }
		public QueuedDelete(LanguageElement element) : base(element, element, string.Empty) { }
		public QueuedDelete(LanguageElement firstSibling, LanguageElement lastSibling)
			: base(firstSibling, lastSibling, string.Empty) { }
	}

	/// <summary>A queued insertion of text at a point.</summary>
	public class QueuedInsert : QueuedEdit
	{
		public QueuedInsert(SourcePoint insertionPoint, string newCode)
			: base(new SourceRange(insertionPoint, insertionPoint), newCode) { }
	}
}
