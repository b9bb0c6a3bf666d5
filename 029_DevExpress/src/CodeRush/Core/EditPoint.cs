/*
 * Tracks a single position in a Visual Studio text buffer through an IVsTextLineMarker, caching
 * its zero-based line and offset and exposing them one-based. OnAllocate picks a CreateType and
 * builds the marker, and the point is registered with its TextDocument for a cookie that CleanUp
 * later hands back. After edits, the marker's client calls UpdateCoordinates, which moves the
 * previous coordinates into the Recent fields before reading the new span. Store and Restore carry
 * a location across buffer reloads when UseStoring is set, and AnchorPosition places comment text
 * on an empty line to hold the point. The class also compares, moves, reads and deletes text,
 * using IVsTextStream for raw stream access.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Diagnostics;

using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;

using DevExpress.CodeRush.Patterns;
using DevExpress.CodeRush.StructuralParser;
using IOPath = System.IO.Path;

using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// OnAllocate does the setup and OnRelease does the teardown; the internal constructor only
    /// sets the name. Dispose goes through the inherited Release, and IsDisposed is read from
    /// InUse.
    /// </summary>
    public class EditPoint : SharedObject, IComparable, IDisposableEditPoint, ICloneable
    {
        /// <summary>
        /// Selects which Allocate method OnAllocate runs, and so fixes the layout of the rest of
        /// its args array.
        /// </summary>
        internal enum CreateType
        {
            ByLineOffset,
            BySourcePoint,
            ByPosition
        }

        /// <summary>
        /// Fallback used by SingleLineCommentBegin when the active language gives no comment start,
        /// or gives an empty one.
        /// </summary>
        private const string STR_DefaultSingleLineCommentBegin = "--";
        /// <summary>
        /// Inserted after the comment start by AnchorPosition; RemoveAnchor deletes exactly this
        /// many characters to the right of the point.
        /// </summary>
        private const string STR_DefaultCommentText = "--";

        #region Private fields
        /// <summary>
        /// Taken from TextDocument.VsTextLines and used for all line and position queries; it is
        /// cast to IVsTextStream for raw stream reads and deletes.
        /// </summary>
        IVsTextLines        _Buffer             = null; // The containing buffer.

        /// <summary>
        /// Null whenever no marker exists, which is what the Invalid property reports.
        /// </summary>
        IVsTextLineMarker        _LineMarker         = null; // The line marker, tracking location.
        /// <summary>
        /// The callback object passed to CreateLineMarker; it is cleared together with the marker
        /// in InvalidateMarker.
        /// </summary>
        private IVsTextMarkerClient _Client             = null; // Event callback class.

        /// <summary>
        /// Zero-based coordinates from before the most recent UpdateCoordinates, as RecentLine and
        /// RecentOffset expose them.
        /// </summary>
        int                 _RecentLine         = 0;    // See public RecentLine property.
        int                 _RecentOffset       = 0;
        #endregion Private fields


        /// <summary>
        /// True only after Restore has recovered a stored location and rebuilt the marker there;
        /// Store and Restore both clear it first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsRestored
        {
            get { return _IsRestored; }
            set { _IsRestored = value; }
        }
        #region Private Implementation
        TextDocument        _TextDocument       = null; // SharedObject of the containing buffer.
        int                 _Line               = 0;    // Hint: Returns _Line + 1
        int                 _Offset             = 0;    // Hint: Returns _Offset + 1
        EditPointOptions    _Options            = 0;    // Defines capabilities for this EditPoint.
        /// <summary>
        /// Returned by TextDocument.AddEditPoint and handed back to RemoveEditPoint in CleanUp; it
        /// stays -1 until registration succeeds.
        /// </summary>
        int                 _Cookie             = -1;
        string              _Name               = null;
        bool                _Anchored           = false;// If true, then the position has been marked with an anchor.
        bool                _IsRestored         = false;

        internal EditPoint()
        {
            _Name = String.Empty;
        }

        /// <summary>
        /// Takes one-based coordinates. If CreateMarker fails, the point is disposed before
        /// AddEditPoint, so it is never registered with the document.
        /// </summary>
        void AllocateByLineOffset(TextDocument textDoc, int line, int offset, string name)
        {
            if (textDoc == null)
                throw new ArgumentNullException("textDoc");

            _Name         = name;
            _TextDocument = textDoc;
            _Buffer       = textDoc.VsTextLines;

            if (!CreateMarker(line, offset))
            {
                Dispose();
                return;
            }

            _Cookie = _TextDocument.AddEditPoint(this);
        }

        void AllocateByPosition(TextDocument textDoc, int position, string name)
        {
            _Name = name;
            _TextDocument = textDoc;
            _Buffer = textDoc.VsTextLines;
            var result = _Buffer.GetLineIndexOfPosition(position - 1);
            if (result.IsNone)
            {
                Dispose();
                return;
            }
            int line = result.Value.Item1;
            int offset = result.Value.Item2;

            if (!CreateMarker(line + 1, offset + 1))
            {
                Dispose();
                return;
            }

            _Cookie = _TextDocument.AddEditPoint(this);
        }

        /// <summary>
        /// Replaces only the marker and its client. The document registration and the cookie stay
        /// as they are; Restore uses this to move the point to a recovered location.
        /// </summary>
        void ReallocateBySourcePoint(SourcePoint point)
        {
            // Invalidate old marker
            InvalidateMarker();

            // Create new marker
            CreateMarker(point.Line, point.Offset);
        }

        void AllocateBySourcePoint(TextDocument textDoc, SourcePoint point, string name)
        {
            AllocateByLineOffset(textDoc, point.Line, point.Offset, name);
        }

        /// <summary>
        /// Takes one-based coordinates and rejects anything below 1. It converts them to
        /// zero-based, creates a marker there with a new client and sets its tracking behavior. The
        /// cached current and recent coordinates are written only when every step succeeds; on
        /// false they keep their earlier values.
        /// </summary>
        bool CreateMarker(int line, int offset)
        {
            // Guard
            if (line < 1 || offset < 1)
            {
                LogBase<Log>.SendStackTrace(ImageTypeClass.Error,"Cannot create EditPoint. Line/offset are out of range, {0}:{1}", line, offset);
                return false;
            }

            // Convert to interop space
            line--;
            offset--;

            // Create client
            _Client      = new EditPointClient(this);

            var result = _Buffer.CreateLineMarker(0, line, offset, _Client);
            if (result.IsNone)
                return false;
            _LineMarker = result.Value;


            // The behavior flag makes the marker's left edge track to the left, which decides on
            // which side of the point text typed exactly at it ends up.
            int resultCode = _LineMarker.SetBehavior((uint)MARKERBEHAVIORFLAGS.MB_LEFTEDGE_LEFTTRACK);
            if (HResult.Failed(resultCode))
            {
                LogBase<Log>.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsTextLineMarker.SetBehavior().", resultCode);
                return false;
            }

            // No move has happened yet, so the recent coordinates start equal to the current ones.
            _Line         = line;
            _Offset       = offset;
            _RecentLine   = _Line;
            _RecentOffset = _Offset;

            return true;
        }

        /// <summary>
        /// Unadvises the client before invalidating the marker, so the client gets no further
        /// callbacks. The null check lets it run repeatedly, and afterwards Invalid is true.
        /// </summary>
        void InvalidateMarker()
        {
            if (_LineMarker != null)
            {
                _LineMarker.UnadviseClient();
                _LineMarker.Invalidate();
            }
            _LineMarker = null;
            _Client     = null;
        }

        #region Internal Interface Protocols

        /// <summary>
        /// Defaults are reset before the dispatch. args[0] is a CreateType and the remaining items
        /// depend on it: ByLineOffset takes (TextDocument, line, offset, name), ByPosition takes
        /// (TextDocument, position, name), and BySourcePoint takes (TextDocument, SourcePoint,
        /// name). A value outside these cases creates no marker.
        /// </summary>
        protected internal override void OnAllocate(object[] args)
        {
            // Set Default State
            _RecentLine   = 0;
            _RecentOffset = 0;
            _Name         = string.Empty;
            _Options      = EditPointOptions.Default;
            _Anchored     = false;

            switch ((CreateType)args[0])
            {
                case CreateType.ByLineOffset:
                    AllocateByLineOffset((TextDocument)args[1], (int)args[2], (int)args[3], (string)args[4]);
                    break;
                case CreateType.ByPosition:
                    AllocateByPosition((TextDocument)args[1], (int)args[2], (string)args[3]);
                    break;
                case CreateType.BySourcePoint:
                    AllocateBySourcePoint((TextDocument)args[1], (SourcePoint)args[2], (string)args[3]);
                    break;
            }
        }

        protected internal override void OnRelease()
        {
            CleanUp();
        }

        /// <summary>
        /// The marker goes first, then the document registration via the cookie, then the buffer
        /// reference. Afterwards TextDocument is null and Invalid is true.
        /// </summary>
        internal protected void CleanUp()
        {
            InvalidateMarker(); // Invalidate _LineMarker and _Client.

            if (_TextDocument != null)
            {
                _TextDocument.RemoveEditPoint(_Cookie);
                _TextDocument = null;
            }
            _Buffer = null;
        }

        /// <summary>
        /// Takes one-based input and writes the cache before resetting the marker span, without
        /// reading it back. A failed ResetSpan is only logged, so the cache then holds the
        /// requested spot.
        /// </summary>
        internal void ResetCoordinates(int line, int offset)
        {
            // Convert to interop coordinates.
            _Line   = line-1;
            _Offset = offset-1;
            int resultCode = _LineMarker.ResetSpan(_Line, _Offset, _Line, _Offset);
            if (HResult.Failed(resultCode))
            {
                LogBase<Log>.SendStackTrace(ImageTypeClass.Error,"There was a problem resetting the coordinates of an EditPoint.");
            }
        }

        internal void ResetCoordinates(SourcePoint point)
        {
            ResetCoordinates(point.Line, point.Offset);
        }

        /// <summary>
        /// Shifts the current coordinates into the recent ones and reads the start of the marker's
        /// span. For example, if a line is inserted above a point at _Line 4, the marker callback
        /// runs this and leaves recent 4 and current 5, so RecentLine is 5 and Line is 6. If
        /// GetCurrentSpan fails, the zero-initialized span is still read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateCoordinates()
        {
            _RecentLine = _Line;
            _RecentOffset = _Offset;
            TextSpan[] buf = new TextSpan[1];
            int resultCode = _LineMarker.GetCurrentSpan(buf);
            if (HResult.Failed(resultCode))
            {
                LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "There was a problem getting the current coordinates of an EditPoint.");
            }

            // Buf is zero-based.
            _Line = buf[0].iStartLine;
            _Offset = buf[0].iStartIndex;
        }

        #region Anchor Handling
        /// <summary>
        /// The old location is cleared on every call, even when storing is off, so Restore can
        /// never bring back a location saved before the latest Store.
        /// </summary>
        internal void Store()
        {
            _IsRestored = false;
            _Location   = null; // We don't know if we can get this location yet, so clear out the old one.
            if (!_UseStoring)
                return;
            if (_TextDocument == null || !_TextDocument.CanRestoreEditPoints)
                return;
            // Save point
            _Location = EditPointLocation.CreateInstance(this);
        }

        /// <summary>
        /// A stored location is used only once, because _Location is cleared even when it yields an
        /// empty point. On success the marker is rebuilt at the recovered point and IsRestored is
        /// set.
        /// </summary>
        internal bool Restore()
        {
            _IsRestored = false;
            // Can we restore
            if (_TextDocument == null || !_TextDocument.CanRestoreEditPoints)
                return false;
            // Options says no
            if (!_UseStoring || _Location == null)
                return false;
            // Get source point
            SourcePoint point = _Location.GetSourcePoint(TextDocument);
            _Location = null;
            // Guard: No source point
            if (point.IsEmpty)
                return false;
            _IsRestored = true;
            ReallocateBySourcePoint(point);
            return true;
        }

        /// <summary>
        /// One-based counterpart of ToSourcePoint for the coordinates held before the last update.
        /// </summary>
        internal SourcePoint ToRecentSourcePoint()
        {
            return new SourcePoint(RecentLine, RecentOffset);
        }

        /// <summary>
        /// Read from the active language extension each time it is used, with the "--" constant as
        /// fallback.
        /// </summary>
        string SingleLineCommentBegin
        {
            get
            {
                if (CodeRush.Language.ActiveExtension!=null)
                {
                    string commentBegin = CodeRush.Language.ActiveExtension.SingleLineCommentBegin;
                    if (CodeRush.StrUtil.IsNullOrEmpty(commentBegin))
                        commentBegin = STR_DefaultSingleLineCommentBegin;
                    return commentBegin;
                }
                else
                    return STR_DefaultSingleLineCommentBegin;
            }
        }

        /// <summary>
        /// Acts only when the point is in use, has the Anchorable option, is not yet anchored and
        /// sits on a whitespace-only line. It first collects every edit point at this spot, then
        /// inserts the comment start and the comment text after it, and moves the collected points
        /// to range.End. For example, with "//" at offset 5, "//" fills offsets 5–6, range.End is
        /// offset 7, and the points sit between "//" and "--".
        /// </summary>
        internal void AnchorPosition()
        {
            if (InUse == false)
                return;
            if (!IsAnchorable)
                return;
            if (_Anchored == true)
                return;
            if (OnEmptyLine == false)
                return;
            EditPoint[] pointsAtPosition = TextDocument.GetCurrentEditPoints(ToSourcePoint());
            SourceRange range = _TextDocument.InsertText(Line, Offset, SingleLineCommentBegin);
            _TextDocument.InsertText(range.End, STR_DefaultCommentText);
            CodeRush.EditPoints.MoveEditPoints(pointsAtPosition, range.End);
            _Anchored = true;
        }

        /// <summary>
        /// Assumes the point still sits between the two strings that AnchorPosition inserted. The
        /// right-hand text is deleted first so that the characters before the point stay where they
        /// are, and the Position that DeleteLeft reads still matches them.
        /// </summary>
        internal void RemoveAnchor()
        {
            if (_Anchored == false)
                return;
            DeleteRight(STR_DefaultCommentText.Length);
            DeleteLeft(SingleLineCommentBegin.Length);
            _Anchored = false;
        }
        #endregion Anchor handling

        /// <summary>
        /// Takes one-based input and collapses the marker to an empty span at that spot. The cache
        /// is refreshed only when updateCoordinates is true; the public overloads pass false while
        /// EventNexus.TextChangedFiring is set.
        /// </summary>
        internal void Move(int line, int offset, bool updateCoordinates)
        {
            if (_LineMarker == null)
            {
                LogBase<Log>.SendWarningWithStackTrace("Attempted to move EditPoint with null marker.");
                return;
            }
            int _line = line - 1;
            int _offset = offset - 1;  // Convert to zero-based coordinates
            if (HResult.Failed(_LineMarker.ResetSpan(_line, _offset, _line, _offset)))
            {
                LogBase<Log>.SendStackTrace(ImageTypeClass.Error,"Could not reset marker span to {0}:{1}.", line, offset);
                return;
            }
            if (updateCoordinates)
                UpdateCoordinates();
        }

        /// <summary>
        /// The marker is cast to IVsTextStreamMarker so it can be placed by zero-based stream index
        /// with length 0. For example, position 1 becomes index 0.
        /// </summary>
        internal void Move(int position, bool updateCoordinates)
        {
            if (_LineMarker == null)
            {
                LogBase<Log>.SendWarningWithStackTrace("Attempted to move EditPoint with null marker.");
                return;
            }
            int _position = position - 1; // Convert to zero-based coordinates
            if (HResult.Failed(((IVsTextStreamMarker)_LineMarker).ResetSpan(_position, 0)))
            {
                LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "Could not reset marker span to position {0}.", position);
                return;
            }

            if (updateCoordinates)
                UpdateCoordinates();
        }

        #endregion Internal Interface Protocols
        #region Comparability

        /// <summary>
        /// The types must match exactly, so an object of a type derived from EditPoint compares
        /// unequal. A boxed SourcePoint is compared by its one-based Line and Offset.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj.GetType() == typeof(EditPoint))
                return Equals((EditPoint)obj);

            if (obj.GetType() == typeof(SourcePoint))
                return Equals((SourcePoint)obj);

            return false;
        }
        /// <summary>
        /// Compares the buffer and the cached zero-based coordinates; name, options and anchor
        /// state are ignored. It reads this point's _Buffer, so it expects a point that has not
        /// been cleaned up.
        /// </summary>
        public bool Equals(EditPoint value)
        {
            if (ReferenceEquals(value, null))
                return false;

            if (_Buffer.Equals(value._Buffer) == false)
                return false;

            if (_Line.Equals(value._Line) == false)
                return false;

            if (_Offset.Equals(value._Offset) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Only the coordinates are compared; the SourcePoint carries no buffer, so the document is
        /// not checked.
        /// </summary>
        public bool Equals(SourcePoint value)
        {
            if (Line.Equals(value.Line) == false)
                return false;

            if (Offset.Equals(value.Offset) == false)
                return false;

            return true;
        }

        /// <summary>
        /// The hash comes from the base object, not from the buffer or the coordinates that Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// For a point named Caret, the output looks like {'Caret' TextDocument=File.cs, Line=3,
        /// Offset=5, Position=42}; with no name the quoted part is omitted. It needs _TextDocument
        /// to be non-null.
        /// </summary>
        public override string ToString()
        {
            // Write "Name='CursorPos' " if the name is supplied, otherwise 
            // write "" - and then write the document name and the line/column position.
            return "{" +
                   string.Format("{0}TextDocument={1}, Line={2}, Offset={3}, Position={4}",
                          _Name != null && _Name.Length > 0 ? "'"+_Name+"' " : string.Empty,
                          IOPath.GetFileName(_TextDocument.FullName),
                          Line,
                          Offset,
                          Position) +
                   "}";
        }
        #endregion Comparability
        /// <summary>
        /// Gates both Store and Restore; while it is false, neither saves nor recovers a location.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseStoring
        {
            get { return _UseStoring; }
            set { _UseStoring = value; }
        }

        bool _UseStoring = false;

        /// <summary>
        /// Set by Store, consumed and cleared by Restore; WasStored reports whether it is present.
        /// </summary>
        EditPointLocation _Location = null;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool WasStored
        {
            get { return _Location != null; }
        }
        #endregion Private Implementation

        #region Fields
        /// <summary>
        /// Of its members, only OnAfterMarkerChange does any work; the command and tip callbacks
        /// return E_NOTIMPL and the notifications are empty.
        /// </summary>
        private class EditPointClient : IVsTextMarkerClient
        {
            private EditPoint _EditPoint;

            public EditPointClient(EditPoint editPoint)
            {
                _EditPoint = editPoint;
            }

            public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
            {
                return (int)HResult.E_NOTIMPL;
            }

            public void MarkerInvalidated()
            {
                // Not used
            }

            public void OnAfterSpanReload()
            {
                // Not used
            }

            public void OnBufferSave(string pszFileName)
            {
                // Not used
            }

            public void OnBeforeBufferClose()
            {
                // Not used
            }

            public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
            {
                return (int)HResult.E_NOTIMPL;
            }

            /// <summary>
            /// Runs after the buffer moves the marker and refreshes the cached coordinates. It
            /// skips the refresh when the point has no document, and during formatting when the
            /// document's NeedToManageEditPoints is set. Exceptions are logged and S_OK is still
            /// returned, so nothing propagates back into the buffer's callback.
            /// </summary>
            public int OnAfterMarkerChange(IVsTextMarker pMarker)
            {
                try
                {
                    if (CodeRush.Documents == null || _EditPoint == null || _EditPoint._TextDocument == null)
                        return (int)HResult.S_OK;
                    if (CodeRush.Documents.Formatting)
                        if (_EditPoint._TextDocument.NeedToManageEditPoints)
                            return (int)HResult.S_OK;
                    _EditPoint.UpdateCoordinates();
                    return (int)HResult.S_OK;
                }
                catch (Exception ex)
                {
                    LogBase<Log>.SendException(ex);
                    return (int)HResult.S_OK;
                }
            }

            public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
            {
                return (int)HResult.E_NOTIMPL;
            }
        }
        #endregion Fields

        #region Public Compare Interface
        /// <summary>
        /// A null argument returns -1. Types other than EditPoint and SourcePoint throw
        /// ArgumentException instead of returning a result.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj == null)
                return -1;
            if (obj.GetType() == typeof(EditPoint))
                return CompareTo((EditPoint)obj);
            if (obj.GetType() == typeof(SourcePoint))
                return CompareTo((SourcePoint)obj);

            throw new ArgumentException("obj is of an inappropriate type.", "obj");
        }
        /// <summary>
        /// The buffers must be the same object, otherwise it throws. The line decides first and the
        /// offset only breaks ties, using the zero-based caches. For example, (2, 10) against (3,
        /// 0) gives -1.
        /// </summary>
        public int CompareTo(EditPoint point)
        {
            if (ReferenceEquals(point, null))
                return -1;
            if (_Buffer != point._Buffer)
                throw new ArgumentException("point is not owned by the same text buffer as this.", "point");
            if (_Line < point._Line)
                return -1;
            if (_Line > point._Line)
                return 1;
            if (_Offset < point._Offset)
                return -1;
            if (_Offset > point._Offset)
                return 1;

            return 0;
        }

        /// <summary>
        /// Uses the one-based properties and, unlike the EditPoint overload, performs no buffer
        /// check.
        /// </summary>
        public int CompareTo(SourcePoint point)
        {
            int line = Line;
            if (line < point.Line)
                return -1;

            if (line > point.Line)
                return 1;

            int offset = Offset;
            if (offset < point.Offset)
                return -1;

            if (offset > point.Offset)
                return 1;

            return 0;
        }
        #endregion Compare Interface

        #region Cloning
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Only the document, Line and Offset are passed to New, so the name, options and anchor
        /// state are not carried over.
        /// </summary>
        public EditPoint Clone()
        {
            return CodeRush.EditPoints.New(_TextDocument, Line, Offset);
        }
        #endregion
        #region Disposing
        public void Dispose()
        {
            Release();
        }
        public bool IsDisposed
        {
            get { return !InUse; }
        }
        #endregion
        #region Operator Overloads

        // EditPoint

        public static bool operator ==(EditPoint value1, EditPoint value2)
        {
            // A null left side equals only a null right side; otherwise Equals decides, which
            // returns false for a null right side.
            if (ReferenceEquals(value1, null))
                return ReferenceEquals(value2, null);
            return value1.Equals(value2);
        }

        public static bool operator !=(EditPoint value1, EditPoint value2)
        {
            return !(value1 == value2);
        }

        /// <summary>
        /// With a null right operand CompareTo returns -1, so value1 &lt; null is true and value1
        /// &gt; null is false.
        /// </summary>
        public static bool operator <(EditPoint value1, EditPoint value2)
        {
            return value1.CompareTo(value2) < 0;
        }

        public static bool operator <=(EditPoint value1, EditPoint value2)
        {
            return value1.CompareTo(value2) <= 0;
        }

        public static bool operator >(EditPoint value1, EditPoint value2)
        {
            return value1.CompareTo(value2) > 0;
        }

        public static bool operator >=(EditPoint value1, EditPoint value2)
        {
            return value1.CompareTo(value2) >= 0;
        }


        // SourcePoint

        public static bool operator ==(EditPoint value1, SourcePoint value2)
        {
            if (ReferenceEquals(value1, null))
                return ReferenceEquals(value2, null);
            return value1.Equals(value2);
        }

        public static bool operator !=(EditPoint value1, SourcePoint value2)
        {
            return !(value1 == value2);
        }

        public static bool operator <(EditPoint value1, SourcePoint value2)
        {
            return value1.CompareTo(value2) < 0;
        }

        public static bool operator <=(EditPoint value1, SourcePoint value2)
        {
            return value1.CompareTo(value2) <= 0;
        }

        public static bool operator >(EditPoint value1, SourcePoint value2)
        {
            return value1.CompareTo(value2) > 0;
        }

        public static bool operator >=(EditPoint value1, SourcePoint value2)
        {
            return value1.CompareTo(value2) >= 0;
        }
        // SourcePoint


        public static bool operator ==(SourcePoint value1, EditPoint value2)
        {
            if (ReferenceEquals(value1, null))
                return ReferenceEquals(value2, null);
            return value2.Equals(value1);
        }

        public static bool operator !=(SourcePoint value1, EditPoint value2)
        {
            return !(value2 == value1);
        }

        /// <summary>
        /// The operands are reversed, so each result flips: sp &lt; ep holds exactly when
        /// ep.CompareTo(sp) is positive.
        /// </summary>
        public static bool operator <(SourcePoint value1, EditPoint value2)
        {
            return value2.CompareTo(value1) > 0;
        }

        public static bool operator <=(SourcePoint value1, EditPoint value2)
        {
            return value2.CompareTo(value1) >= 0;
        }

        public static bool operator >(SourcePoint value1, EditPoint value2)
        {
            return value2.CompareTo(value1) < 0;
        }

        public static bool operator >=(SourcePoint value1, EditPoint value2)
        {
            return value2.CompareTo(value1) <= 0;
        }
        #endregion Operator Overloads
        #region Properties

        /// <summary>
        /// One-based view of the cache. While updates are suppressed it reflects the last
        /// UpdateCoordinates rather than the marker's live span.
        /// </summary>
        public int Line
        {
            get { return _Line+1; }
        }

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Converts the one-based character offset to a tab-expanded column via the document.
        /// </summary>
        public int Column
        {
            get { return _TextDocument.OffsetToTabColumn(Line, Offset); }
        }

        public int Offset
        {
            get { return _Offset+1; }
        }

        public EditPointOptions Options
        {
            get { return _Options; }
            set 
            {
                if (_Options == value)
                    return;
                _Options = value; 
            }
        }

        /// <summary>
        /// One-based stream position, or -1 when the buffer cannot map the coordinates. For
        /// example, _Line 0 and _Offset 0 map to 0, which is returned as 1.
        /// </summary>
        public int Position
        {
            get 
            {
                var result = _Buffer.GetPositionOfLineIndex(_Line, _Offset);
                if (result.IsNone)
                    return -1;
                return result.Value + 1;
            }
        }

        public TextDocument TextDocument
        {
            get { return _TextDocument; }
        }

        /// <summary>
        /// True only on the last line with the offset equal to that line's length, that is, just
        /// past the final character. Any failed buffer query yields false.
        /// </summary>
        public bool AtEndOfDocument
        {
            get 
            {
                var result= _Buffer.GetLastLine();
                if (result.IsNone)
                    return false;
                if (_Line != result.Value)
                    return false;

                var result2 = _Buffer.GetLineLength(result.Value);
                if (result2.IsNone) return false;
                return _Offset == result2.Value;
            }
        }

        /// <summary>
        /// True only when the offset equals the line length exactly; an offset beyond it yields
        /// false.
        /// </summary>
        public bool AtEndOfLine
        {
            get 
            {
                var result = _Buffer.GetLineLength(_Line);
                if (result.IsNone)
                    return false;
                return _Offset == result.Value;
            }

        }

        public bool AtStartOfDocument
        {
            get { return (_Line == 0) && (_Offset == 0); }
        }

        public bool AtStartOfLine
        {
            get { return _Offset == 0; }
        }

        /// <summary>
        /// Returns '\0' at the start of a line or when the line text is unavailable; CharRight does
        /// the same at the end of a line.
        /// </summary>
        public char CharLeft
        {
            get
            {
                string s = LineTextLeft;
                if (s != String.Empty)
                    return s[s.Length - 1];
                return '\0';
            }
        }

        public char CharRight
        {
            get
            {
                string s = LineTextRight;
                if (s != String.Empty)
                    return s[0];
                return '\0';
            }
        }

        public int LineLength
        {
            get 
            {
                var result = _Buffer.GetLineLength(_Line);
                if (result.IsNone)
                    return -1;
                return result.Value;
            }
        }

        public string LineTextLeft
        {
            get 
            {
                var result= _Buffer.GetLineText(_Line);
                if (result.IsNone)
                    return string.Empty;
                return result.Value.Substring(0,_Offset);
            }
        }

        public string LineTextRight
        {
            get 
            {
                var result = _Buffer.GetLineText(_Line);
                if (result.IsNone)
                    return string.Empty;
                return result.Value.Substring(_Offset);
            }
        }

        /// <summary>
        /// A line holding only whitespace counts as empty, which is the condition AnchorPosition
        /// requires.
        /// </summary>
        public bool OnEmptyLine
        {
            get
            {
                var result = _Buffer.GetLineText(_Line);
                if (result.IsNone)
                    return false;
                return result.Value.Trim().Length == 0;
            }
        }

        public  bool InsideVirtualSpace
        {
            get
            {
                return _Offset > LineLength;
            }
        }

        /// <summary>
        /// These option properties test that all bits of the flag are set and write through
        /// SetOption.
        /// </summary>
        public  bool IsDeletable
        {
            get { return (_Options & EditPointOptions.Deletable) == EditPointOptions.Deletable; }
            set { SetOption(EditPointOptions.Deletable, value); }
        }

        public bool IsPushable
        {
            get { return (_Options & EditPointOptions.Pushable) == EditPointOptions.Pushable; }
            set { SetOption(EditPointOptions.Pushable, value); }
        }

        public bool IsAnchorable
        {
            get { return (_Options & EditPointOptions.Anchorable) == EditPointOptions.Anchorable; }
            set { SetOption(EditPointOptions.Anchorable, value); }
        }

        /// <summary>
        /// True when there is no marker, either after CleanUp or because creation failed.
        /// </summary>
        public bool Invalid
        {
            get { return _LineMarker == null; }
        }

        public int RecentLine
        {
            get { return _RecentLine+1; }
        }

        public int RecentOffset
        {
            get { return _RecentOffset+1; }
        }
        #endregion Properties

        #region Public Methods

        public bool GetOption(EditPointOptions option)
        {
            return (_Options & option) == option;
        }

        /// <summary>
        /// Sets or clears only the given bits. For example, Options of Deletable with
        /// SetOption(Pushable, true) gives Deletable | Pushable.
        /// </summary>
        public void SetOption(EditPointOptions option, bool value)
        {
            _Options = value ? _Options | option : _Options & ~option;
        }

        /// <summary>
        /// Position - 1 is the zero-based stream index of the point, and length is clamped so the
        /// deletion never starts before index 0. For example, at index 2 a request for 5 removes
        /// only indices 0–1. An empty replacement string turns ReplaceStream into a delete, and its
        /// unmanaged copy is freed in finally.
        /// </summary>
        public void DeleteLeft(int length)
        {
            int position = Position - 1; // Dont include the char at the cursor
            // Prevent cursor starvation
            if (position - length < 0)
                length = position;
            IntPtr pointer = Marshal.StringToCoTaskMemUni(String.Empty);
            try
            {
                int resultCode = ((IVsTextStream)_Buffer).ReplaceStream(position - length, length, pointer, 0);
                if (HResult.Failed(resultCode))
                {
                    LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "Could not delete text.");
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(pointer);
            }
        }

        /// <summary>
        /// Clamps the deletion to the buffer size when the size is known. For example, with size
        /// 10, index 8 and length 5, only 2 characters are removed.
        /// </summary>
        public void DeleteRight(int length)
        {
            int position = Position - 1;         // Dont include the char at the cursor
            var result = _Buffer.GetSize();
            if (result.IsSome)
            {
                // Prevent starvation
                if (position + length > result.Value)
                    length = result.Value - position;
            }
            IntPtr pointer = Marshal.StringToCoTaskMemUni(String.Empty);
            try
            {
                int resultCode = ((IVsTextStream)_Buffer).ReplaceStream(position, length, pointer, 0);
                if (HResult.Failed(resultCode))
                {
                    LogBase<Log>.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsTextStream.ReplaceStream(iPos = {1}, iOldLen = {2}).", resultCode, position, length);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(pointer);
            }
        }

        /// <summary>
        /// Returns null when Position is below 1. The clamping rule matches DeleteLeft.
        /// </summary>
        public string GetTextLeft(int length)
        {
            int  gotLength = Position;
            if (gotLength < 1)
                return null;
            int position = gotLength - 1;     // Exclude char at the cursor
            // Prevent cursor starvation
            if (position - length < 0)
                length = position;
            // Get location for copied text
            IntPtr pointer = Marshal.AllocCoTaskMem((length + 1) * 2);
            // The buffer holds length + 1 UTF-16 characters, and the last one is set to zero so
            // PtrToStringUni stops there. For example, length 3 gives 8 bytes with the zero at
            // byte 6.
            Marshal.WriteInt16(pointer, length * 2, 0);
            try
            {
                int resultCode = ((IVsTextStream)_Buffer).GetStream(position - length, length, pointer);
                if (HResult.Failed(resultCode))
                {
                    LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "Could not get stream text.");
                }
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pointer);
            }
        }

        /// <summary>
        /// Unlike GetTextLeft, it has no guard on Position, and it returns an empty string when
        /// GetStream fails.
        /// </summary>
        public string GetTextRight(int length)
        {
            int position = Position - 1;    // Exclude char at the cursor
            var result = _Buffer.GetSize();
            if (result.IsSome)
            {
                // Prevent starvation
                if (position + length > result.Value)
                    length = result.Value - position;
            }
            // Get location for copied text
            IntPtr pointer = Marshal.AllocCoTaskMem((length + 1) * 2);
            Marshal.WriteInt16(pointer, length * 2, 0);
            try
            {
                int resultCode = ((IVsTextStream)_Buffer).GetStream(position, length, pointer);
                if (HResult.Failed(resultCode))
                {
                    LogBase<Log>.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsTextStream.GetStream(iPos = {1}, iLength = {2}).", resultCode, position, length);
                    return String.Empty;
                }
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pointer);
            }
        }

        /// <summary>
        /// Inserts at the one-based Line and Offset through the document. Only during a text
        /// expansion is the point moved explicitly to the end of the inserted range.
        /// </summary>
        public void Insert(string text)
        {
            SourceRange range = _TextDocument.InsertText(Line, Offset, text);
            if (CodeRush.TextExpansions.IsExpanding)
                ResetCoordinates(range.End);
        }

        public void LineDown()
        {
            LineDown(1);
        }

        public void LineDown(int count)
        {
            var result = _Buffer.GetLastLine();
            if (result.IsNone)
                return;
            int newLine = Math.Min(_Line + count, result.Value);
            var lineLength = _Buffer.GetLineLength(newLine);
            if (lineLength.IsNone)
                return;
            int newLength = lineLength.Value;
            int newOffset = Math.Min(_Offset, newLength);
            Move(newLine + 1, newOffset + 1);
        }

        public void LineUp()
        {
            LineUp(1);
        }

        /// <summary>
        /// Mirrors LineDown, with the line clamped at index 0.
        /// </summary>
        public void LineUp(int count)
        {
            int newLine = Math.Max(_Line - count, 0);
            var lineLength = _Buffer.GetLineLength(newLine);
            if (lineLength.IsNone)
                return;
            int newLength = lineLength.Value;
            int newOffset = Math.Min(_Offset, newLength);
            Move(newLine + 1, newOffset + 1);
        }

        /// <summary>
        /// The cache is not refreshed here while EventNexus.TextChangedFiring is set.
        /// </summary>
        public void Move(int line, int offset)
        {
            Move(line, offset, !EventNexus.TextChangedFiring);
        }

        public void Move(SourcePoint point)
        {
            Move(point.Line, point.Offset);
        }

        public void Move(int position)
        {
            Move(position, !EventNexus.TextChangedFiring);
        }

        /// <summary>
        /// Clamped to position 1, the start of the document.
        /// </summary>
        public void MoveLeft(int count)
        {
            int newPosition = Math.Max(Position - count, 1);
            Move(newPosition, !EventNexus.TextChangedFiring);
        }

        /// <summary>
        /// Clamped to size + 1, the position just past the last character.
        /// </summary>
        public void MoveRight(int count)
        {
            var result = _Buffer.GetSize();
            if (result.IsNone)
                return;
            int newPosition = Math.Min(Position + count, result.Value + 1);
            Move(newPosition, !EventNexus.TextChangedFiring);
        }

        public void MoveToEndOfDocument()
        {
            var result = _Buffer.GetLastLine();
            if (result.IsNone)
                return;
            var resultLength = _Buffer.GetLineLength(result.Value);
            if (resultLength.IsNone)
                return;
            Move(result.Value + 1, resultLength.Value + 1, !EventNexus.TextChangedFiring);
        }

        /// <summary>
        /// Moves to LineLength + 1, the one-based offset just past the line's last character.
        /// </summary>
        public void MoveToEndOfLine()
        {
            Move(Line, LineLength + 1, !EventNexus.TextChangedFiring);
        }

        public void MoveToStartOfDocument()
        {
            Move(1, 1, !EventNexus.TextChangedFiring);
        }

        public void MoveToStartOfLine()
        {
            Move(Line, 1, !EventNexus.TextChangedFiring);
        }

        public SourcePoint ToSourcePoint()
        {
            return new SourcePoint(Line, Offset);
        }
        #endregion Public Methods
    }
}
