/*
 * Tracks one linked-identifier range inside a file held by a MultiDocumentLidFile, either as a
 * stored SourceRange or, after BindToBuffer, as two live edit points in a text buffer that move as
 * the buffer is edited. Range reads and writes go to the edit points while both are bound and to
 * the stored range otherwise. RemoveBinding and UpdateRange copy the live position back into the
 * stored range. Setting Text does not edit anything here: it hands the old and new text to the
 * storage's parent inside a LinkedIdentifiers change bracket. Disposal releases the edit points
 * and unregisters the link from its storage.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
		internal class ClosedFileLid : DisposableObject, ILinkedIdentifierInfo
		{
				public ClosedFileLid(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation)
						: this(storage, range, type, propagation, false)
				{ }

				public ClosedFileLid(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation, bool isNavField)
						: this(storage, range, type, propagation, null, isNavField)
				{ }

        public ClosedFileLid(MultiDocumentLidFile storage, SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField)
				{
            _Storage = storage;
            _Range = range;
            _Type = type;
            _Propagation = propagation;
            _PropagationGroup = propagationGroup;
            _IsNavField = isNavField;
	          // A nav field is forced to Propagation.None here, and the Propagation setter refuses
	          // later changes, so it can never propagate.
	          if (_IsNavField) 
	              _Propagation = Propagation.None;
				}

				public bool HasBinding
				{
						// Both points must exist and still be attached to a buffer; if either
						// buffer is gone, the range falls back to the stored _Range.
						get { return ((_StartPoint != null) && (_StartPoint.TextBuffer != null) && (_EndPoint != null) && (_EndPoint.TextBuffer != null)); }
				}
				private void DisposeBinding()
				{
						if (_StartPoint != null)
						{
								// Only points still attached to a buffer are disposed, but both
								// references are cleared either way, so HasBinding turns false
								// afterwards.
								if (_StartPoint.TextBuffer != null)
										_StartPoint.Dispose();
								_StartPoint = null;
						}
						if (_EndPoint != null)
						{
								if (_EndPoint.TextBuffer != null)
										_EndPoint.Dispose();
								_EndPoint = null;
						}
				}
				private void InsertPrefix(ITextBuffer buffer, LinkedIdentifierAffix affix)
				{
            String prefix = affix.Prefix;
            if (String.IsNullOrEmpty(prefix)) return;
						// Requires BindToBuffer to have run. For this one insert the start point
						// gets the inverse of the pushable setting BindToBuffer gave it, and the
						// finally block restores the saved value even if SetText throws.
						bool pushable = _StartPoint.IsPushable;
            try
            {
								_StartPoint.IsPushable = true;
                SourcePoint point = _StartPoint.SourcePoint;
                // The prefix goes PrefixOffset columns before the start point, as a zero-length
                // range (a pure insert). For example, start offset 10 with PrefixOffset 2 inserts
                // at offset 8.
                point.Offset -= affix.PrefixOffset;
                SourceRange range = new SourceRange(point, point);
                buffer.SetText(range, prefix);
            }
            finally
            {
                _StartPoint.IsPushable = pushable;
            }
				}
				private void InsertSuffix(ITextBuffer buffer, LinkedIdentifierAffix affix)
				{
            String suffix = affix.Suffix;
            if (String.IsNullOrEmpty(suffix)) return;
            bool pushable = _EndPoint.IsPushable;
            try
            {
                // This mirrors InsertPrefix: the end point is made non-pushable for the insert,
                // and the suffix goes SuffixOffset columns after it.
                _EndPoint.IsPushable = false;
                SourcePoint point = _EndPoint.SourcePoint;
                point.Offset += affix.SuffixOffset;
                SourceRange range = new SourceRange(point, point);
                buffer.SetText(range, suffix);
            }
            finally
            {
                _EndPoint.IsPushable = pushable;
            }
				}

				// ILinkedIdentifierInfo Members
				public SourceRange Range
				{
						get { return GetRange(); }
						set { SetRange(value); }
				}
				public LinkType Type
				{
						get { return _Type; }
						set
						{
								if (_Type == value)
										return;

								_Type = value;
						}
				}

				public bool CanPropagate
				{
					get
					{
	            if (_IsNavField) 
	                return false;
						  // Only All and Automatic count as propagating; every other Propagation
						  // value returns false.
						  return _Propagation == Propagation.All || _Propagation == Propagation.Automatic;
					  }
        }

				public Propagation Propagation
				{
						get { return _Propagation; }
						set
						{
	            if (_IsNavField) 
	                return;

								if (_Propagation == value)
										return;

								_Propagation = value;
						}
				}

        public string PropagationGroup
        {
	          get { return _PropagationGroup; }
		        set
		        {
			          if (_PropagationGroup == value)
			              return;

			          _PropagationGroup = value;
		        }
        }

				public bool IsNavField
				{
						get { return _IsNavField; }
				}

        public LinkedIdentifierAffix Affix
        {
            get { return _Affix; }
            set { _Affix = value; }
        }

				public SourceFile File
				{
						get
						{
								if (_Storage == null)
										return null;
								return _Storage.FileNode;
						}
				}

				public String Text
				{
						get
						{
								if (_Storage == null)
										return String.Empty;
								// When bound, the range read here comes from the live edit points,
								// so the text reflects edits since binding.
								return _Storage.GetText(Range);
						}
						set
						{
								if (_Storage == null || _Storage.Parent == null)
										return;

								// The old text is captured before Commit because the commit
								// receives both versions and may change what Text returns.
								String oldText = Text;
								CodeRush.LinkedIdentifiers.BeginChanges();
								try
								{
										_Storage.Parent.Commit(this, oldText, value);
								}
								finally
								{
										// This sits in finally so the change bracket is closed
										// even when Commit throws.
										CodeRush.LinkedIdentifiers.EndChanges();
								}

						}
				}

				public void BindToBuffer(ITextBuffer buffer)
				{
						if (buffer == null)
								return;

						// The range is read before DisposeBinding, so any previous binding
						// contributes its current positions rather than the stale _Range.
						SourcePoint start = Range.Start;
						SourcePoint end = Range.End;

						DisposeBinding();

						_StartPoint = buffer.NewEditPoint(start.Line, start.Offset);
						_EndPoint = buffer.NewEditPoint(end.Line, end.Offset);
						// Start is non-pushable and end is pushable. InsertPrefix and InsertSuffix
						// flip these temporarily.
						_StartPoint.IsPushable = false;
						_EndPoint.IsPushable = true;
				}

				public void RemoveBinding()
				{
						// The snapshot must precede disposal; after it, GetRange would return the
						// old stored range.
						_Range = GetRange();
						DisposeBinding();
				}

				public void UpdateRange()
				{
						_Range = GetRange();
				}

				public void InsertAffix(ITextBuffer buffer)
				{
						if (buffer == null)
								return;
				    // Inserting needs a prior BindToBuffer, because the helpers read _StartPoint
				    // and _EndPoint.
				    LinkedIdentifierAffix affix = _Affix;
				    if (affix == null) return;

            try
            {
                InsertPrefix(buffer, affix);
                InsertSuffix(buffer, affix);
            }
            finally
            {
                // The prefix and suffix are used once. An affix with link text functions is kept,
                // with its prefix and suffix cleared, because GetChanges in the collection still
                // calls its GetInText. Otherwise the whole affix is dropped.
                if (!_Affix.HasLinkTextFunctions)
                    _Affix = null;
                else
                {
                    _Affix.Prefix = null;
                    _Affix.Suffix = null;
                }
            }
				}
				public bool IsEnabled
				{
						get { return _IsEnabled; }
				}
				public void Enable()
				{
						_IsEnabled = true;
				}
				public void Disable()
				{
						_IsEnabled = false;
				}
				// End ILinkedIdentifierInfo Members

				// Dispose
				protected override void Dispose(bool disposing)
				{
						if (!disposing)
								return;

						DisposeBinding();
						// Unregistering from storage happens only on the managed dispose path.
						_Storage.RemoveClosedLink(this);
				}

				// Properties
				protected SourceRange GetRange()
				{
						if (!HasBinding)
								return _Range;
						return new SourceRange(_StartPoint.SourcePoint, _EndPoint.SourcePoint);
				}
				protected void SetRange(SourceRange range)
				{
						if (!HasBinding)
						{
								_Range = range;
								return;
						}
						// While bound, only the edit points move; _Range stays stale until
						// RemoveBinding or UpdateRange copies it back.
						_StartPoint.Move(range.Start);
						_EndPoint.Move(range.End);
				}
				
				// Members
				private MultiDocumentLidFile _Storage;

				// Range Info
				private SourceRange _Range;
				private ITextEditPoint _StartPoint;
				private ITextEditPoint _EndPoint;

				// Link Info
				private LinkType _Type;
				private Propagation _Propagation;
        private String _PropagationGroup;
        private bool _IsNavField;
				/// <summary>
				/// Links start enabled. GetChanges and GetRanges can skip disabled ones.
				/// </summary>
				private bool _IsEnabled = true;
        private LinkedIdentifierAffix _Affix;

		} // class ClosedFileLid
} // namespace ElmeLix
