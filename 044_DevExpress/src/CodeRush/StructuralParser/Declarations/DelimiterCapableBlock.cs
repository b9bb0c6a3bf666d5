using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element whose body is a block between a start and an end delimiter.</summary>
	public interface IHasBlock
	{
		SourceRange BlockStart { get; }
		SourceRange BlockEnd { get; }
		SourceRange BlockCodeRange { get; }
	}

	/// <summary>
	/// An element that may have a body between delimiters ({ ... }, or Sub ... End Sub): a
	/// declaration or a statement. It keeps the ranges of the opening and closing delimiters.
	/// </summary>
	[Serializable]
	public abstract partial class DelimiterCapableBlock : CodeElement, IHasBlock
	{
		SourceRange _BlockStart;
		SourceRange _BlockEnd;
		SourceRange _BlockCodeRange;
		bool _HasDelimitedBlock;
		bool _HasDelimitedBlockSet;

		protected DelimiterCapableBlock()
		{
		}

		/// <summary>The opening delimiter ({); like Range, carried through the edits of the element's history.</summary>
		public SourceRange BlockStart { get { return Follow(_BlockStart); } set { SetBlockStart(value); } }
		/// <summary>The closing delimiter (}).</summary>
		public SourceRange BlockEnd { get { return Follow(_BlockEnd); } set { SetBlockEnd(value); } }
		/// <summary>The delimiter's range as the text stands now.</summary>
		public void SetBlockStart(SourceRange range)
		{
			SetRange(Range);
			_BlockStart = range;
		}
		public void SetBlockEnd(SourceRange range)
		{
			SetRange(Range);
			_BlockEnd = range;
		}
		SourceRange Follow(SourceRange range)
		{
			return HistorySlice == null ? range : (SourceRange)HistorySlice.Transform(range);
		}
		/// <summary>The delimiters are taken as they stand now too, since the new range starts a new branch of the history.</summary>
		public override void SetRange(SourceRange range)
		{
			_BlockStart = Follow(_BlockStart);
			_BlockEnd = Follow(_BlockEnd);
			_BlockCodeRange = Follow(_BlockCodeRange);
			base.SetRange(range);
		}
		/// <summary>The body with its delimiters: from the start of the opening one to the end of the closing one.</summary>
		public SourceRange BlockRange
		{
			get
			{
				if (_BlockStart.IsEmpty || _BlockEnd.IsEmpty)
					return SourceRange.Empty;
				return new SourceRange(BlockStart.Start, BlockEnd.End);
			}
		}
		/// <summary>
		/// The range of the body without its delimiters: the one set, else from the end of the
		/// opening delimiter to the start of the closing one; empty while either is unknown.
		/// </summary>
		public SourceRange BlockCodeRange
		{
			get
			{
				if (!_BlockCodeRange.IsEmpty || _BlockStart.IsEmpty || _BlockEnd.IsEmpty)
					return Follow(_BlockCodeRange);
				return new SourceRange(BlockStart.End, BlockEnd.Start);
			}
			set { _BlockCodeRange = value; }
		}
		/// <summary>
		/// How the body is closed: none without a delimited body, a terminator when the closing
		/// delimiter is a word (End If), else a delimiter.
		/// </summary>
		public virtual DelimiterBlockType BlockType
		{
			get
			{
				if (!HasDelimitedBlock)
					return DelimiterBlockType.None;
				if (!_BlockEnd.IsEmpty && (_BlockEnd.Start.Line != _BlockEnd.End.Line || _BlockEnd.End.Offset - _BlockEnd.Start.Offset > 1))
					return DelimiterBlockType.BlockTerminator;
				return DelimiterBlockType.BlockDelimiter;
			}
		}
		/// <summary>True when the element has a body between delimiters; the value set, else what the element's kind implies.</summary>
		public bool HasDelimitedBlock
		{
			get { return _HasDelimitedBlockSet ? _HasDelimitedBlock : HasDelimitedBlockByDefault; }
			set
			{
				_HasDelimitedBlock = value;
				_HasDelimitedBlockSet = true;
			}
		}
		/// <summary>Whether code generated for the element writes a body between delimiters: HasDelimitedBlock.</summary>
		public bool GenerateCodeBlock
		{
			get { return HasDelimitedBlock; }
			set { HasDelimitedBlock = value; }
		}
		/// <summary>Whether code generated for the element ends in a semicolon (an accessor or a declaration written without its body: "get;").</summary>
		public bool HasEndingSemicolon { get; set; }
		/// <summary>Without a value set: true when both delimiters are known.</summary>
		protected virtual bool HasDelimitedBlockByDefault { get { return !_BlockStart.IsEmpty && !_BlockEnd.IsEmpty; } }
	}
}
