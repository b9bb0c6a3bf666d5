using System;
using System.Collections;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Undo;
using DevExpress.ZenmeRix.Utils;
using DevExpress.ZenmeRix.VisualStudio;
using DevExpress.ZenmeRix.Win32;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using IComConnectionPoint = DevExpress.CodeRush.Win32.IComConnectionPoint;
using ComUtilities = DevExpress.CodeRush.Win32.ComUtilities;

namespace DevExpress.ZenmeRix.TextBuffers
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    /// <summary>
    /// Implements the three Visual Studio sink interfaces itself, so the object passed to each
    /// connection point's Advise is this buffer wrapper, and every event callback runs against the
    /// same state (edit points, replace flags, change counter).
    /// </summary>
    internal class TextBuffer : ITextBuffer,
                                IDisposable,
                                IVsTextLinesEvents,
                                IVsTextReplaceEvents,
                                IVsFinalTextChangeCommitEvents
    {
        /// <summary>
        /// Underlying Visual Studio buffer that every text operation goes through; Dispose sets it
        /// to null, and LineCount, IsModified and LanguageServiceId check for that and log instead
        /// of calling it.
        /// </summary>
        IVsTextLines m_VsBuffer;

        /// <summary>
        /// Connection point for IVsTextLinesEvents; stays null when the buffer does not offer one,
        /// in which case no Advise or Unadvise is made for it.
        /// </summary>
        IComConnectionPoint m_TextLinesEvents;
        /// <summary>
        /// Connection point for IVsTextReplaceEvents, which delivers OnReplace before a change is
        /// applied; null when the buffer lacks it.
        /// </summary>
        IComConnectionPoint m_TextReplaceEvents;
        /// <summary>
        /// Connection point for IVsFinalTextChangeCommitEvents; only looked up when the host
        /// reports VS2008 or earlier, so on later versions it stays null and OnChangesCommitted is
        /// never wired.
        /// </summary>
        IComConnectionPoint m_FinalTextChangeCommitEvents;

        /// <summary>
        /// Running document table cookie; stored as int and cast to uint for every table call in
        /// the lock and document-info code.
        /// </summary>
        int m_DocCookie;
        string m_FullName;
        int m_Index;
        /// <summary>
        /// Counter rather than a flag, so IsChanging stays true if OnReplace is entered again while
        /// a changing handler is still running; each entry is matched by a decrement in a finally
        /// block.
        /// </summary>
        int m_IsChanging;
        /// <summary>
        /// Window frames showing this buffer; created on first AddWindow and reset to null when the
        /// last frame is removed, so WindowCount reads 0 through the null case.
        /// </summary>
        ArrayList m_Windows;

        TextBufferUndoManager m_UndoManager;
        /// <summary>
        /// Edit points registered against this buffer; created on first AddTextEditPoint and set
        /// back to null when the last one is removed, so every query first tests for null or empty
        /// and returns an empty array.
        /// </summary>
        ArrayList m_TextEditPoints;

        /// <summary>
        /// Flags of the most recent OnReplace; kept as state because OnChangeLineText for the same
        /// edit receives no flags and consults this value to decide whether an insertion pushes
        /// edit points.
        /// </summary>
        REPLACE_TEXT_FLAGS m_ReplaceFlags;

        /// <summary>
        /// Outcome of CorrectCoordinate; the checks run in the order line too low, line too high,
        /// offset too low, offset too high, and only the first failing one is applied and reported.
        /// </summary>
        private enum CoordinateCorrection
        {
            None,
            LineTooLow,
            LineTooHigh,
            OffsetTooLow,
            OffsetTooHigh
        }

        /// <summary>
        /// Three states instead of a bool so that a call to Dispose made from inside a Disposing
        /// handler sees Disposing and returns at once rather than running the cleanup twice.
        /// </summary>
        private enum DisposeState
        {
            NotDisposed,
            Disposing,
            Disposed
        }
        /// <summary>
        /// Read and written only under m_DisposeLock inside Dispose(bool).
        /// </summary>
        TextBuffer.DisposeState m_DisposeState;
        /// <summary>
        /// Delegate backing the Disposing event; invoked once by Dispose and then cleared.
        /// </summary>
        TextBufferDisposingEventHandler m_Disposing;

        // Locked document access
        private class TextBufferLock : ITextBufferLock
        {
            /// <summary>
            /// Takes an edit lock on the document through the running document table as soon as it
            /// is constructed; m_Locked keeps Lock and Unlock paired, so a failed LockDocument
            /// leaves it false and a later Release makes no UnlockDocument call, and calling
            /// Release twice unlocks only once.
            /// </summary>
            public TextBufferLock(TextBuffer textBuffer)
            {
                if (textBuffer == null)
                    throw new ArgumentNullException("textBuffer");
                m_TextBuffer = textBuffer;
                Lock();
            }

            private TextBuffer m_TextBuffer;
            private bool m_Locked;

            /// <summary>
            /// Reads the current edit-lock count for the owning buffer's cookie from the running
            /// document table, returning 0 after logging when the lookup fails.
            /// </summary>
            private int GetEditLocks()
            {
                uint cookie = (uint)m_TextBuffer.m_DocCookie;
                uint flags;
                uint readLocks;
                uint editLocks;
                string fullName;
                IVsHierarchy hierarchy;
                uint itemId;
                IntPtr data;

                int hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo(cookie, out flags, out readLocks, out editLocks, out fullName, out hierarchy, out itemId, out data);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsRunningDocumentTable.GetDocumentInfo() for 0x{1:x8} ({2}).", hr, m_TextBuffer.m_DocCookie, m_TextBuffer.m_FullName);
                    return 0;
                }
                // The doc-data out parameter of GetDocumentInfo is a COM interface pointer the
                // caller owns a reference to; releasing it keeps the document's reference count
                // balanced since only the lock count is wanted.
                Marshal.Release(data);
                return (int)editLocks;
            }

            /// <summary>
            /// Returns early if this instance already holds its lock, so one TextBufferLock
            /// contributes at most one edit lock to the table.
            /// </summary>
            private void Lock()
            {
                if (m_Locked)
                    return;

                int hr = VisualStudioServices.VsRunningDocumentTable.LockDocument(
                    (uint)_VSRDTFLAGS.RDT_EditLock,     // Can only save lock flag with .LockDocument()
                    (uint)m_TextBuffer.m_DocCookie
                );
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsRunningDocumentTable.LockDocument() for 0x{1:x8} ({2}).", hr, m_TextBuffer.m_DocCookie, m_TextBuffer.m_FullName);
                    return;
                }

                m_Locked = true;
            }

            /// <summary>
            /// Mirror of Lock: does nothing unless a lock was actually taken, and clears m_Locked
            /// only when UnlockDocument succeeds, so a failed unlock can be retried by calling
            /// Release again.
            /// </summary>
            private void Unlock()
            {
                if (!m_Locked)
                    return;

                // Drops the edit lock taken in Lock, with RDT_Unlock_NoSave so the unlock itself
                // does not save the document.
                int hr = VisualStudioServices.VsRunningDocumentTable.UnlockDocument(
                    (uint)(_VSRDTFLAGS.RDT_EditLock | _VSRDTFLAGS.RDT_RequestUnlock | _VSRDTFLAGS.RDT_Unlock_NoSave),
                    (uint)m_TextBuffer.m_DocCookie
                );
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsRunningDocumentTable.UnlockDocument() for 0x{1:x8} ({2}).", hr, m_TextBuffer.m_DocCookie, m_TextBuffer.m_FullName);
                    return;
                }

                m_Locked = false;
            }

            /// <summary>
            /// Public way to give the lock back; the class declares no finalizer, so an instance
            /// dropped without Release leaves its edit lock in the table.
            /// </summary>
            public void Release()
            {
                Unlock();
            }

            public ITextBuffer TextBuffer
            {
                get { return m_TextBuffer; }
            }
        }

        // IDocumentInfo
        private class DocumentInfo : IDocumentInfo
        {
            /// <summary>
            /// The three values are copied once in the constructor, so a DocumentInfo is a snapshot
            /// and does not follow later lock changes.
            /// </summary>
            private readonly int m_DocCookie;
            private readonly int m_ReadLocks;
            private readonly int m_EditLocks;

            public DocumentInfo(int docCookie, int readLocks, int editLocks)
            {
                m_DocCookie = docCookie;
                m_ReadLocks = readLocks;
                m_EditLocks = editLocks;
            }

            public int DocCookie
            {
                get { return m_DocCookie; }
            }

            public int ReadLocks
            {
                get { return m_ReadLocks; }
            }

            public int EditLocks
            {
                get { return m_EditLocks; }
            }
        }

        /// <summary>
        /// Handles the initialization of a text buffer.
        /// </summary>
        /// <param name="docCookie">Doc cookie of text buffer.</param>
        /// <param name="fullName">File path of text buffer.</param>
        /// <param name="buffer">Buffer of text buffer.</param>
        /// <remarks>TextBuffer is infrequently created.  If profiling reveals a perf problem in this code path, first see if this class must be created before attempting a rewrite.</remarks>
        public TextBuffer(int docCookie, string fullName, IVsTextLines buffer)
        {
            // Only the buffer is checked for null; the undo manager is created before any event
            // subscription, and each connection point is advised only if the buffer returned one,
            // so missing event interfaces silently leave that notification unwired.
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            m_DocCookie = docCookie;
            m_FullName = fullName;
            m_VsBuffer = buffer;

            // Create undo manager
            m_UndoManager = CreateTextBufferUndoManager(this);

            // Connect to IVsTextLinesEvents
            m_TextLinesEvents = ComUtilities.GetConnectionPoint(m_VsBuffer, typeof(IVsTextLinesEvents));
            // Advise registers this object as the sink, after which the buffer calls
            // OnChangeLineText on it; Dispose makes the matching Unadvise.
            if (m_TextLinesEvents != null)
                m_TextLinesEvents.Advise(this);

            // Connect to IVsTextReplaceEvents
            m_TextReplaceEvents = ComUtilities.GetConnectionPoint(m_VsBuffer, typeof(IVsTextReplaceEvents));
            // Registers for OnReplace, which is where changing events are raised and where
            // m_ReplaceFlags is captured for the following OnChangeLineText.
            if (m_TextReplaceEvents != null)
                m_TextReplaceEvents.Advise(this);

            // Connect to IVsFinalTextChangeCommitEvents
            if (CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2008))
            {
                // Guarded by the host version so this lookup is skipped on later versions; the
                // null check below then covers both the skipped and the not-supported case.
                m_FinalTextChangeCommitEvents = ComUtilities.GetConnectionPoint(m_VsBuffer, typeof(IVsFinalTextChangeCommitEvents));
            }
            if (m_FinalTextChangeCommitEvents != null)
                m_FinalTextChangeCommitEvents.Advise(this);
        }

        /// <summary>
        /// Logged with the already clamped but not yet swapped values, so a start of 5,3 and an end
        /// of 2,1 produce "Changed start from 5,3 to 2,1 and end from 2,1 to 5,3."
        /// </summary>
        private const string coordinateCorrectedMessageBothCoordinates = "Coordinates ordered incorrectly. Changed start from {0},{1} to {2},{3} and end from {2},{3} to {0},{1}.";

        /// <summary>
        /// Runs the same cleanup as Dispose(); the disposing argument is not consulted in
        /// Dispose(bool), so a finalized instance also raises Disposing and unadvises its
        /// connection points.
        /// </summary>
        ~TextBuffer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Serialized on m_DisposeLock and guarded by m_DisposeState so the body runs at most once;
        /// the Disposing event fires first while the buffer and edit points are still usable, then
        /// edit points are disposed, then all three connection points are unadvised and the buffer
        /// references dropped.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock(m_DisposeLock)
            {
                if (m_DisposeState != DisposeState.NotDisposed)  // If we're disposing or have already disposed, return now
                    return;
                m_DisposeState = DisposeState.Disposing;
                try
                {
                    if (m_Disposing != null)
                    {
                        m_Disposing(new TextBufferDisposingEventArgs(this));
                        // Clearing the handler list releases the subscribers so this buffer no
                        // longer keeps them reachable.
                        m_Disposing = null;
                    }
                    DisposeTextEditPoints();
                    if (m_TextLinesEvents != null)
                    {
                        m_TextLinesEvents.Unadvise();
                        m_TextLinesEvents = null;
                    }
                    if (m_TextReplaceEvents != null)
                    {
                        m_TextReplaceEvents.Unadvise();
                        m_TextReplaceEvents = null;
                    }
                    if (m_FinalTextChangeCommitEvents != null)
                    {
                        m_FinalTextChangeCommitEvents.Unadvise();
                        m_FinalTextChangeCommitEvents = null;
                    }
                    m_UndoManager = null;
                    m_VsBuffer = null;
                }
                finally
                {
                    // Set in finally so that an exception from a Disposing handler or Unadvise
                    // still marks the object Disposed; the exception propagates and later Dispose
                    // calls return without retrying the remaining steps.
                    m_DisposeState = DisposeState.Disposed;
                }
            }
        }

        /// <summary>
        /// Walks the list from the end so that, if disposing a point removes it from
        /// m_TextEditPoints, the remaining indexes stay valid; once the last point is removed
        /// RemoveTextEditPoint nulls the list, which is reached only after index 0.
        /// </summary>
        private void DisposeTextEditPoints()
        {
            if(m_TextEditPoints == null)
                return;
            for (int index = m_TextEditPoints.Count - 1; index >= 0; --index)
                ((TextEditPoint)m_TextEditPoints[index]).Dispose();
        }

        /// <summary>
        /// Creates a TextBufferUndoManager based on the buffer's current OleUndoManager.
        /// </summary>
        /// <param name="buffer">Buffer of text buffer.</param>
        /// <returns>New TextBufferUndoManager or null if the buffer doesn't support the OleUndoManager interface.</returns>
        private TextBufferUndoManager CreateTextBufferUndoManager(TextBuffer buffer)
        {
            // The manager is created only when the buffer yields an OLE undo manager; otherwise
            // UndoManager stays null for the life of this buffer, so callers of UndoManager must
            // handle null.
            IOleUndoManager oleUndoManager = buffer.GetOleUndoManager();
            if (oleUndoManager == null)
                return null;
            return new TextBufferUndoManager(this);
        }

        private CoordinateCorrection CorrectCoordinate(int line, int offset, out int newLine, out int newOffset)
        {
            newLine = line;
            newOffset = offset;

            // Check for low line coordinate
            if (line < 1)
            {
                newLine = 1;
                newOffset = 1;
                return CoordinateCorrection.LineTooLow;
            }

            // Check for high line coordinate
            if (line > this.LineCount)
            {
                newLine = this.LineCount;
                newOffset = this.GetLineLength(newLine) + 1; 
                return CoordinateCorrection.LineTooHigh;
            }

            // Check for low offset coordinate
            if (offset < 1)
            {
                newOffset = 1;
                return CoordinateCorrection.OffsetTooLow;
            }

            // Check for high offset coordinate
            int lineLength = this.GetLineLength(newLine) + 1;
            if (offset > lineLength)
            {
                newOffset = lineLength;
                return CoordinateCorrection.OffsetTooHigh;
            }

            return CoordinateCorrection.None;
        }

        /// <summary>
        /// Corrects and report a bad line or offset coordinate.
        /// </summary>
        /// <param name="coordinateSpecifier">Name of the coordinate being corrected, used in the reported message.</param>
        private void CorrectCoordinateAndReport(string coordinateSpecifier, ref int line, ref int offset)
        {
            int newLine;
            int newOffset;

            switch (CorrectCoordinate(line, offset, out newLine, out newOffset))
            {
                case CoordinateCorrection.LineTooLow:
                    Log.SendWarningWithStackTrace("{0} line coordinate is too low. Changed line from {1} to {2} and offset from {3} to {4}.", coordinateSpecifier, line, newLine, offset, newOffset);
                    break;
                case CoordinateCorrection.LineTooHigh:
                    Log.SendWarningWithStackTrace("{0} line coordinate is too high. Changed line from {1} to {2} and offset from {3} to {4}.", coordinateSpecifier, line, newLine, offset, newOffset);
                    break;
                case CoordinateCorrection.OffsetTooLow:
                    Log.SendWarningWithStackTrace("{0} offset coordinate is too low. Changed offset from {1} to {2}.", coordinateSpecifier, offset, newOffset);
                    break;
                case CoordinateCorrection.OffsetTooHigh:
                    Log.SendWarningWithStackTrace("{0} offset coordinate is too high. Changed offset from {1} to {2}.", coordinateSpecifier, offset, newOffset);
                    break;
            }

            line = newLine;
            offset = newOffset;
        }

        /// <summary>
        /// Clamps the start and end separately, then swaps them if the end now precedes the start,
        /// so callers always pass an ordered, in-bounds range to the buffer. For example
        /// (3,1)-(2,4) passes both clamps and is swapped to (2,4)-(3,1).
        /// </summary>
        private void CorrectCoordinatesAndReport(ref int startLine, ref int startOffset, ref int endLine, ref int endOffset)
        {
            // Check start coordinate
            CorrectCoordinateAndReport("Starting", ref startLine, ref startOffset);

            // Check end coordinate
            CorrectCoordinateAndReport("Ending", ref endLine, ref endOffset);

            // Check coordinate order
            if (startLine > endLine || (startLine == endLine && startOffset > endOffset))
            {
                Log.SendWarningWithStackTrace(coordinateCorrectedMessageBothCoordinates, startLine, startOffset, endLine, endOffset);
                int line = startLine;
                int offset = startOffset;
                startLine = endLine;
                startOffset = endOffset;
                endLine = line;
                endOffset = offset;
            }
        }

        /// <summary>
        /// Copies the range's coordinates into locals because ref arguments cannot take properties,
        /// then builds a new range from the corrected values; the input range is not changed.
        /// </summary>
        private SourceRange CorrectRangeAndReport(SourceRange range)
        {
            int startLine = range.Start.Line;
            int startOffset = range.Start.Offset;
            int endLine = range.End.Line;
            int endOffset = range.End.Offset;
            this.CorrectCoordinatesAndReport(ref startLine, ref startOffset, ref endLine, ref endOffset);
            return new SourceRange(startLine, startOffset, endLine, endOffset);
        }

        /// <summary>
        /// Copies iLength UTF-16 characters from the buffer-owned pointer in LINEDATA; this must
        /// happen before ReleaseLineData is called on that data, and a null text pointer yields an
        /// empty string.
        /// </summary>
        private string GetText(LINEDATA lineData)
        {
            if (lineData.pszText == IntPtr.Zero)
                return String.Empty;
            char[] dest = new char[lineData.iLength];
            Marshal.Copy(lineData.pszText, dest, 0, lineData.iLength);
            return new string(dest);
        }

        /// <summary>
        /// Returns a copy of the registered points as an array, so callers can move or dispose
        /// points while iterating without altering the collection they loop over.
        /// </summary>
        private TextEditPoint[] GetAllTextEditPoints()
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            return (TextEditPoint[])m_TextEditPoints.ToArray(typeof(TextEditPoint));
        }

        /// <summary>
        /// Filters registered points by range.Contains on each point's SourcePoint; whether the
        /// range ends count as inside is decided by SourceRange.Contains.
        /// </summary>
        private TextEditPoint[] GetTextEditPoints(SourceRange range)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (range.Contains(textEditPoint.SourcePoint))
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof (TextEditPoint));
        }

        private TextEditPoint[] GetTextEditPoints(SourcePoint start, SourcePoint end)
        {
            return GetTextEditPoints(new SourceRange(start, end));
        }

        /// <summary>
        /// Matches points by line number only, regardless of offset.
        /// </summary>
        private TextEditPoint[] GetTextEditPoints(int line)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if(textEditPoint.Line == line)
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof (TextEditPoint));
        }

        /// <summary>
        /// Matches points whose SourcePoint compares equal to the given point with the == operator.
        /// </summary>
        private TextEditPoint[] GetTextEditPoints(SourcePoint point)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (textEditPoint.SourcePoint == point)
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof(TextEditPoint));
        }

        /// <summary>
        /// The pushable variants apply the same filters as the methods above, restricted to points
        /// whose IsPushable is true; OnChangeLineText uses the range form to move points after an
        /// edit.
        /// </summary>
        private TextEditPoint[] GetAllPushableTextEditPoints()
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (textEditPoint.IsPushable)
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof(TextEditPoint));
        }

        private TextEditPoint[] GetPushableTextEditPoints(SourceRange range)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (textEditPoint.IsPushable && range.Contains(textEditPoint.SourcePoint))
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof(TextEditPoint));
        }

        private TextEditPoint[] GetPushableTextEditPoints(SourcePoint start, SourcePoint end)
        {
            return GetPushableTextEditPoints(new SourceRange(start, end));
        }

        private TextEditPoint[] GetPushableTextEditPoints(int line)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (textEditPoint.IsPushable && textEditPoint.Line == line)
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof(TextEditPoint));
        }

        private TextEditPoint[] GetPushableTextEditPoints(SourcePoint point)
        {
            if (m_TextEditPoints == null || m_TextEditPoints.Count == 0)
                return new TextEditPoint[0];
            ArrayList list = new ArrayList(m_TextEditPoints.Count);
            foreach (TextEditPoint textEditPoint in m_TextEditPoints)
            {
                if (textEditPoint.IsPushable && textEditPoint.SourcePoint == point)
                    list.Add(textEditPoint);
            }
            return (TextEditPoint[])list.ToArray(typeof(TextEditPoint));
        }

        private static TextSpan TextSpanFromSourceRange(SourceRange range)
        {
            return new TextSpan
                {
                    iStartLine = range.Start.Line - 1,
                    iStartIndex = range.Start.Offset - 1,
                    iEndLine = range.End.Line - 1,
                    iEndIndex = range.End.Offset - 1
                };
        }
        
        #region Internal Members

        /// <summary>
        /// Creates the list on first use; ArrayList.Add does not check for duplicates, so adding
        /// the same point twice registers it twice.
        /// </summary>
        internal void AddTextEditPoint(TextEditPoint textEditPoint)
        {
            if (m_TextEditPoints == null)
                m_TextEditPoints = new ArrayList();
            m_TextEditPoints.Add(textEditPoint);
        }

        /// <summary>
        /// Removes the first matching entry and drops the list when it becomes empty, returning the
        /// buffer to the state all query methods treat as "no points".
        /// </summary>
        internal void RemoveTextEditPoint(TextEditPoint textEditPoint)
        {
            m_TextEditPoints.Remove(textEditPoint);
            if (m_TextEditPoints.Count == 0)
                m_TextEditPoints = null;
        }

        /// <summary>
        /// Gives other code in the assembly the raw buffer; it reads null after Dispose.
        /// </summary>
        internal IVsTextLines VsBuffer
        {
            get { return m_VsBuffer; }
        }
        #endregion

        #region Internal Members of TextBuffers

        /// <summary>
        /// Comparison against a TextDocument is delegated to that document's Equals with this
        /// buffer as the argument; for anything else the inherited reference equality applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is TextDocument)
                return ((TextDocument)obj).Equals(this);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        { return base.GetHashCode(); } // Required to prevent warning when modifying Equals()

        /// <summary>
        /// FullName set here is what ApplyInternalFormatting searches the solution's projects for
        /// and what lock-failure log messages print.
        /// </summary>
        public void SetFullName(string value)
        {
            m_FullName = value;
        }

        public void SetIndex(int value)
        {
            m_Index = value;
        }

        /// <summary>
        /// Keeps each frame once: the list is created with the first frame, and later frames are
        /// added only if not already present.
        /// </summary>
        public void AddWindow(IVsWindowFrame frame)
        {
            if (m_Windows == null)
            {
                m_Windows = new ArrayList();
                m_Windows.Add(frame);
            }
            else if (!m_Windows.Contains(frame))
                m_Windows.Add(frame);
        }

        /// <summary>
        /// Removing the last frame resets the list to null, which WindowCount reports as 0;
        /// removing an unknown frame or removing when no list exists does nothing.
        /// </summary>
        public void RemoveWindow(IVsWindowFrame frame)
        {
            if (m_Windows != null)
            {
                m_Windows.Remove(frame);
                if (m_Windows.Count == 0)
                    m_Windows = null;
            }
        }

        /// <summary>
        /// An empty language service ID, which LanguageServiceId also returns when the buffer is
        /// gone or the call fails, short-circuits to null without querying the language service.
        /// </summary>
        public IVsLanguageInfo GetVsLanaguageInfo()
        {
            Guid languageServiceId = this.LanguageServiceId;
            if (languageServiceId == Guid.Empty)
                return null;
            return VisualStudioServices.QueryLanguageService(languageServiceId);
        }


        /// <summary>
        /// Logs and returns null on a failed HRESULT; CreateTextBufferUndoManager uses the null
        /// result to decide not to build an undo manager.
        /// </summary>
        public IOleUndoManager GetOleUndoManager()
        {
            IOleUndoManager undoManager;
            int hr = m_VsBuffer.GetUndoManager(out undoManager);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLines.GetUndoManager().", hr);
                return null;
            }
            return undoManager;
        }

        /// <summary>
        /// Delegates to the text-view registry with the raw buffer, so the result reflects the
        /// views open on this buffer at call time.
        /// </summary>
        public DevExpress.CodeRush.Core.TextView[] GetTextViews()
        {
            return CodeRush.TextViews.GetTextViewsForBuffer(m_VsBuffer);
        }

        public int DocCookie
        {
            get { return m_DocCookie; }
        }

        #endregion

        // ITextBuffer
        #region Implementation of ITextBuffer

        /// <summary>
        /// Handles the disposal of a text buffer.
        /// </summary>
        /// <remarks>TextBuffer is infrequently created.  If profiling reveals a perf problem in this code path, first see if this class must be created before attempting a rewrite.</remarks>
        public void Dispose()
        {
            Log.SendStackTrace("TextBuffer.Dispose");
            Dispose(true);
            // Suppressing finalization keeps the finalizer from running Dispose(false) later; even
            // without it, the dispose state would make that second run return immediately.
            GC.SuppressFinalize(this);
        }

        public TextBufferUndoManager UndoManager
        {
            get { return m_UndoManager; }
        }
        #endregion

        #region Implementation of IVsTextLinesEvents
        /// <remarks>
        /// NOTE: Documentation for IVsTextLinesEvents.OnChangeLineText() claims that a single call to this method can indicate multiple changes in the range through a TextLineChange array, but that is not true in all versions of Visual Studio.
        /// Tested in 2005/2008: When typing the '>' character after typing a generic type '<', a single call to IVsTextLinesEvents.OnChangeLineText() was made multiple TextLineChange values.
        /// Tested in 2010 and later: When a '"' is automatically added after typing '"', there is a similar situation.
        /// Therefore, this method assumes a single text change unless notified otherwise.  The first element in 'pTextLineChange' is used when multiple entries are received. Nov-12-2012
        /// </remarks>
        void IVsTextLinesEvents.OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            try
            {
                // A null or empty change array is logged and ignored, so no changed event is
                // raised and no edit points move for that notification.
                if (pTextLineChange == null || pTextLineChange.Length == 0)
                {
                    Log.SendErrorWithStackTrace("IVsTextLinesEvents.OnChangeLineText() called with invalid 'pTextLineChange' parameter.");
                    return;
                }
                // The undo monitor is told about the change before classification and event
                // dispatch, so it sees every valid notification, including ones later classified
                // as None.
                CodeRush.UndoMonitor.TextBufferChanged(this);                

                TextLineChange textLineChange = pTextLineChange[0];
                SourceRange oldRange = new SourceRange(textLineChange.iStartLine + 1, textLineChange.iStartIndex + 1, textLineChange.iOldEndLine + 1, textLineChange.iOldEndIndex + 1);
                SourceRange newRange = new SourceRange(textLineChange.iStartLine + 1, textLineChange.iStartIndex + 1, textLineChange.iNewEndLine + 1, textLineChange.iNewEndIndex + 1);

                TextChangeType changeType;
                // Classification by which range is empty: new non-empty and old empty is an
                // insertion, both non-empty a replacement, only old non-empty a deletion, and
                // neither a no-op change, e.g. old (1,5)-(1,5) with new (1,5)-(1,7) is Insertion.
                if (!newRange.IsPoint)
                {
                    if (oldRange.IsPoint)
                        changeType = TextChangeType.Insertion;
                    else
                        changeType = TextChangeType.Replacement;
                }
                else
                {
                    if (!oldRange.IsPoint)
                        changeType = TextChangeType.Deletion;
                    else
                        changeType = TextChangeType.None;
                }

                // Edit points are left where they are while a format is in progress. Otherwise,
                // pushable points inside the affected text are moved to its new end for any
                // replacement, and for an insertion only when the preceding OnReplace carried
                // rtfClientSuppressFormatting.
                if (!CodeRush.Documents.Formatting)
                {
                    if ((((m_ReplaceFlags & REPLACE_TEXT_FLAGS.rtfClientSuppressFormatting) == REPLACE_TEXT_FLAGS.rtfClientSuppressFormatting) && (changeType == TextChangeType.Insertion)) ||
                        (changeType == TextChangeType.Replacement))
                    {
                        foreach (TextEditPoint editPoint in GetPushableTextEditPoints(newRange))
                        {
                            editPoint.Move(newRange.End);
                        }
                    }
                }
                // The new text is read back from the buffer after the change has been applied,
                // through GetText, so the range is clamped and ordered before reading.
                string newText = GetText(newRange);
                EventNexus.OnTextBufferChanged(new TextBufferChangedEventArgs(this, changeType, oldRange, newRange, newText));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failing handler does not propagate
                // back into the buffer's event dispatch.
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Attribute-only changes (such as coloring) carry no text, so they raise no event and move
        /// no edit points.
        /// </summary>
        void IVsTextLinesEvents.OnChangeLineAttributes(int iFirstLine, int iLastLine)
        { }
        #endregion

        // IVsTextReplaceEvents
        #region Implementation of IVsTextReplaceEvents

        private string GetNewText(ChangeInput changeInput)
        {

            // Get changed text
            if (changeInput.m_iNewLen == 0 || changeInput.m_pszNewText == IntPtr.Zero)
                return String.Empty;
            // Returns empty when there is no new text or no pointer; otherwise copies exactly
            // m_iNewLen UTF-16 characters from the native string.
            int length = changeInput.m_iNewLen;
            char[] buffer = new char[length];
            Marshal.Copy(changeInput.m_pszNewText, buffer, 0, length);
            return new string(buffer);
        }

        /// <summary>
        /// Runs before the buffer applies a change: records the replace flags for the next
        /// OnChangeLineText, classifies the change, reads the text about to be removed and raises
        /// the changing event; a handler that sets Cancel vetoes the edit through the returned
        /// HRESULT, after which a cancelled event is raised. Only the first ChangeInput is
        /// examined.
        /// </summary>
        int IVsTextReplaceEvents.OnReplace(ChangeInput[] lpCI)
        {
            try
            {
                m_IsChanging++;
                try
                {
                    if (lpCI == null || lpCI.Length == 0)
                    {
                        Log.SendErrorWithStackTrace("IVsTextReplaceEvents.OnReplace() called with invalid 'lpCI' parameter.");
                        return VSConstants.S_OK;
                    }

                    ChangeInput changeInput = lpCI[0];
                    // Stored before any handler runs and kept even if the change is cancelled, so
                    // the next OnChangeLineText always sees the flags of the latest replace
                    // request.
                    m_ReplaceFlags = (REPLACE_TEXT_FLAGS)changeInput.m_dwFlags;
                    TextSpan oldSpan = changeInput.m_DelSpan;
                    string text = GetNewText(changeInput);

                    SourceRange oldRange = new SourceRange(oldSpan.iStartLine + 1, oldSpan.iStartIndex + 1, oldSpan.iEndLine + 1, oldSpan.iEndIndex + 1);

                    TextChangeType changeType;
                    // Classification here uses the incoming text length and the span being
                    // deleted, since the new end is not known yet; for example an empty text over
                    // (3,1)-(3,4) is a Deletion and "x" at an empty span is an Insertion.
                    if (text.Length > 0)
                    {
                        if (oldRange.IsPoint)
                            changeType = TextChangeType.Insertion;
                        else
                            changeType = TextChangeType.Replacement;
                    }
                    else
                    {
                        if (!oldRange.IsPoint)
                            changeType = TextChangeType.Deletion;
                        else
                            changeType = TextChangeType.None;
                    }

                    string oldText;
                    // The old text is read with the span's 0-based values directly, not through
                    // GetText, so no clamping or warning is applied; a failed read gives an empty
                    // old text instead of aborting the event.
                    if (HResult.Failed(m_VsBuffer.GetLineText(oldSpan.iStartLine, oldSpan.iStartIndex, oldSpan.iEndLine, oldSpan.iEndIndex, out oldText)))
                        oldText = String.Empty;

                    TextBufferChangingEventArgs args = new TextBufferChangingEventArgs(this, changeType, oldRange, oldText, text);
                    EventNexus.OnTextBufferChanging(args);
                    if (args.Cancel)
                    {
                        EventNexus.OnTextBufferChangeCancelled(new TextBufferChangeCancelledEventArgs(this, changeType, oldRange, oldText, text));
                        // The cancelled event is raised before returning, and the finally block
                        // still decrements m_IsChanging on this early return.
                        return unchecked((int)0x80040103); // Cancel change
                    }
                    return VSConstants.S_OK;
                }
                finally
                {
                    // Decrement in finally so every return path, including the invalid-argument
                    // and cancel returns, restores the counter that IsChanging reads.
                    m_IsChanging--;
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                // Exceptions from handlers are logged and S_FALSE is returned, a success code, so
                // the change is not vetoed because of a handler failure.
                return VSConstants.S_FALSE;
            }
        }
        #endregion

        // IVsFinalTextChangeCommitEvents
        #region Implementation of IVsFinalTextChangeCommitEvents
        void IVsFinalTextChangeCommitEvents.OnChangesCommitted(uint dwGestureFlags, TextSpan[] ptsChanged)
        {
            // Only the first changed span is forwarded, converted to 1-based; a null or empty
            // ptsChanged raises an exception that the catch below logs, and the gesture flags are
            // cast straight to ChangeCommitFlags.
            try
            {
                // Allow current code position to be updated. 
                TextSpan textSpan = ptsChanged[0];
                EventNexus.OnTextBufferChangesCommitted(new TextBufferChangesCommittedEventArgs(this, (ChangeCommitFlags)dwGestureFlags, new SourceRange(textSpan.iStartLine + 1, textSpan.iStartIndex + 1, textSpan.iEndLine + 1, textSpan.iEndIndex + 1)));
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        #endregion

        #region Implementation of ITextBuffer
        /// <summary>
        /// Adds a document lock against the buffer.
        /// </summary>
        /// <returns>An IVsTextDocumentLock instance.</returns>
        public ITextBufferLock AddLock()
        {
            // The edit lock is taken inside the TextBufferLock constructor, so each call adds one
            // lock to the document that stays until Release is called on the returned object.
            return new TextBufferLock(this);
        }

        /// <summary>
        /// Validates the 1-based line against LineCount, then asks the buffer for the 0-based
        /// line's length; any failure logs and returns 0, which callers such as CorrectCoordinate
        /// turn into a single valid offset of 1.
        /// </summary>
        public int GetLineLength(int line)
        {
            if (line < 1 || line > LineCount)
            {
                Log.SendErrorWithStackTrace("ITextBuffer.GetLineLength() called with invalid 'line' parameter: {0}", line);
                return 0;
            }
            int lineLength;
            int hr = m_VsBuffer.GetLengthOfLine(line - 1, out lineLength);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLengthOfLine().", hr);
                return 0;
            }
            return lineLength;
        }

        /// <summary>
        /// Gets the text of a specific line in the text buffer.
        /// </summary>
        /// <param name="line">Requested line in the text buffer.</param>
        /// <returns>Empty string is returned if buffer is read-only.</returns>
        public string GetLine(int line)
        {
            // When the call needs marshalling to another thread, the line is read through GetText
            // from offset 1 to length + 1 instead of GetLineData, whose LINEDATA pointer is read
            // directly here.
            if(CodeRush.Synchronization.InvokeRequired)
                return GetText(line, 1, line, GetLineLength(line) + 1);
            
            // Out-of-range lines log and return empty rather than throwing.
            if (line < 1 || line > LineCount)
            {
                Log.SendErrorWithStackTrace("'line' ({0}) is less than 1 or greater than line count ({1})", line, this.LineCount);
                return String.Empty;
            }
            LINEDATA[] lineData = new LINEDATA[1];
            int zeroBasedLine = line - 1;
            int hr = m_VsBuffer.GetLineData(zeroBasedLine, lineData, null);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLineData().", hr);
                return String.Empty;
            }
            string result = String.Empty;
            // ReleaseLineData is called in finally so the buffer data obtained by GetLineData is
            // always handed back, even if copying the text throws.
            try
            {
                LINEDATA lineData0 = lineData[0];
                result = GetText(lineData0);
            }
            finally
            {
                hr = m_VsBuffer.ReleaseLineData(lineData);
                if (HResult.Failed(hr))
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.ReleaseLineData().", hr);
            }
            return result;
        }

        /// <summary>
        /// Gets the text of a range in the text buffer.
        /// </summary>
        /// <param name="startLine">Starting line in the text buffer.</param>
        /// <param name="startOffset">Starting offset in the text buffer.</param>
        /// <param name="endLine">Ending line in the text buffer.</param>
        /// <param name="endOffset">Ending offset in the text buffer.</param>
        /// <returns>String.Empty if the buffer is read-only.</returns>
        public string GetText(int startLine, int startOffset, int endLine, int endOffset)
        {
            CorrectCoordinatesAndReport(ref startLine, ref startOffset, ref endLine, ref endOffset);

            string text;

            int hr = m_VsBuffer.GetLineText(startLine - 1, startOffset - 1, endLine - 1, endOffset - 1, out text);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLineText().", hr);
                return string.Empty;
            }
            return text;
        }

        /// <summary>
        /// Gets the text of a range in the text buffer.
        /// </summary>
        /// <param name="start">Start point of the text buffer to get text from.</param>
        /// <param name="end">End point of the text buffer to get text from.</param>
        /// <returns>String.Empty if the buffer is read-only.</returns>
        public string GetText(SourcePoint start, SourcePoint end)
        {
            return GetText(start.Line, start.Offset, end.Line, end.Offset);
        }

        /// <summary>
        /// Gets the text of a range in the text buffer.
        /// </summary>
        /// <param name="range">Range of the text buffer to get text from.</param>
        /// <returns>String.Empty if the buffer is read-only.</returns>
        public string GetText(SourceRange range)
        {
            // Each overload delegates down to the int form, so clamping and logging happen exactly
            // once per read.
            return GetText(range.Start, range.End);
        }

        /// <summary>
        /// Sets the text of a range in the text buffer.
        /// </summary>
        /// <param name="startLine">Start line of the text buffer to set text.</param>
        /// <param name="startOffset">Start offset of the text buffer to set text.</param>
        /// <param name="endLine">End line of the text buffer to set text.</param>
        /// <param name="endOffset">End offset of the text buffer to set text.</param>
        /// <param name="text">Text to set.</param>
        /// <returns>SourceRange.Empty if the buffer is read-only; otherwise, the source range of the text set in the buffer.</returns>
        public SourceRange SetText(int startLine, int startOffset, int endLine, int endOffset, string text)
        {
            // A null text is treated as empty, which turns the call into a deletion of the given
            // range.
            if (text == null)
                text = String.Empty;

            // Coordinates are clamped and ordered before ReplaceLines, so an out-of-range or
            // reversed request edits the nearest valid range instead of failing.
            CorrectCoordinatesAndReport(ref startLine, ref startOffset, ref endLine, ref endOffset);

            TextSpan[] span = new TextSpan[1];
            // The text is copied to COM task memory for ReplaceLines and freed in finally whether
            // the replace succeeds or fails.
            IntPtr ptr = Marshal.StringToCoTaskMemUni(text);
            try
            {
                int hr = m_VsBuffer.ReplaceLines(startLine - 1, startOffset - 1, endLine - 1, endOffset - 1, ptr, text.Length, span);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.ReplaceLines().", hr);
                    return SourceRange.Empty;
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
            // The buffer reports the span of the inserted text, converted back to 1-based;
            // inserting "xy" at (1,1) yields a span 0,0 to 0,2 and returns (1,1)-(1,3).
            TextSpan txtSpan = span[0];
            return new SourceRange(txtSpan.iStartLine + 1, txtSpan.iStartIndex + 1, txtSpan.iEndLine + 1, txtSpan.iEndIndex + 1);
        }

        /// <summary>
        /// Sets the text of a range in the text buffer.
        /// </summary>
        /// <param name="start">Start point of the text buffer to set text.</param>
        /// <param name="end">End point of the text buffer to set text.</param>
        /// <param name="text">Text to set.</param>
        /// <returns>SourceRange.Empty if the buffer is read-only; otherwise, the source range of the text set in the buffer.</returns>
        public SourceRange SetText(SourcePoint start, SourcePoint end, string text)
        {
            return SetText(start.Line, start.Offset, end.Line, end.Offset, text);
        }

        /// <summary>
        /// Sets the text of a range in the text buffer.
        /// </summary>
        /// <param name="range">Range of the text buffer to set text.</param>
        /// <param name="text">Text to set.</param>
        /// <returns>SourceRange.Empty if the buffer is read-only; otherwise, the source range of the text set in the buffer.</returns>
        public SourceRange SetText(SourceRange range, string text)
        {
            return SetText(range.Start, range.End, text);
        }

        /// <summary>
        /// Sets the text of a range in the text buffer.
        /// </summary>
        /// <param name="text">Text to set.</param>
        /// <returns>SourceRange.Empty if the buffer is read-only; otherwise, the source range of the text set in the buffer.</returns>
        public SourceRange SetText(string text)
        {
            // Replaces the whole buffer, from (1,1) to the end reported by Range.
            return SetText(this.Range, text);
        }
        #endregion Implementation of ITextBuffer

        // Support for ITextBuffer.Format
        #region Support for ITextBuffer.Format

        private static Type g_EditArrayType;
        /// <summary>
        /// Reflection lookups are cached in statics shared by all buffers; a null entry means "not
        /// found yet", so a failed lookup is retried on the next call.
        /// </summary>
        private static Type g_LanguageServiceType;
        private static Type g_SourceType;
        private static Type g_TextSpanType;
        private static Type g_VsTextLinesType;
        private static Type g_VsTextViewType;

        private static ConstructorInfo g_EditArrayConstructor;
        private static MethodInfo g_GetSourceMethod;
        private static MethodInfo g_ReformatSpanMethod;
        private static MethodInfo g_ApplyEditsMethod;
        private static MethodInfo g_DisposeMethod;

        /// <summary>
        /// Matches only strict subclasses of the managed-package LanguageService type, and returns
        /// false when that type cannot be resolved.
        /// </summary>
        private static bool IsMpfLanguageService(object languageInfoObj)
        {
            if (languageInfoObj == null)
                return false;
            Type mpfLanguageServiceType = GetLanguageServiceType();
            return mpfLanguageServiceType != null && languageInfoObj.GetType().IsSubclassOf(mpfLanguageServiceType);
        }

        /// <summary>
        /// Tries the unversioned assembly name first and then the 9.0, 10.0 and 11.0 assemblies,
        /// caching the first one that resolves; the same probing order is used for LanguageService
        /// and Source below.
        /// </summary>
        private static Type GetEditArrayType()
        {
            if (g_EditArrayType == null)
            {
                g_EditArrayType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.EditArray", "Microsoft.VisualStudio.Package.LanguageService");
                if (g_EditArrayType == null)
                    g_EditArrayType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.EditArray", "Microsoft.VisualStudio.Package.LanguageService.9.0");
                if (g_EditArrayType == null)
                    g_EditArrayType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.EditArray", "Microsoft.VisualStudio.Package.LanguageService.10.0");
                if (g_EditArrayType == null)
                    g_EditArrayType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.EditArray", "Microsoft.VisualStudio.Package.LanguageService.11.0");
            }
            return g_EditArrayType;
        }

        private static Type GetLanguageServiceType()
        {
            if (g_LanguageServiceType == null)
            {
                g_LanguageServiceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.LanguageService", "Microsoft.VisualStudio.Package.LanguageService");
                if (g_LanguageServiceType == null)
                    g_LanguageServiceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.LanguageService", "Microsoft.VisualStudio.Package.LanguageService.9.0");
                if (g_LanguageServiceType == null)
                    g_LanguageServiceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.LanguageService", "Microsoft.VisualStudio.Package.LanguageService.10.0");
                if (g_LanguageServiceType == null)
                    g_LanguageServiceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.LanguageService", "Microsoft.VisualStudio.Package.LanguageService.11.0");
            }
            return g_LanguageServiceType;
        }

        private static Type GetSourceType()
        {
            if (g_SourceType == null)
            {
                g_SourceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.Source", "Microsoft.VisualStudio.Package.LanguageService");
                if (g_SourceType == null)
                    g_SourceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.Source", "Microsoft.VisualStudio.Package.LanguageService.9.0");
                if (g_SourceType == null)
                    g_SourceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.Source", "Microsoft.VisualStudio.Package.LanguageService.10.0");
                if (g_SourceType == null)
                    g_SourceType = ReflectionUtils.GetType("Microsoft.VisualStudio.Package.Source", "Microsoft.VisualStudio.Package.LanguageService.11.0");
            }
            return g_SourceType;
        }

        /// <summary>
        /// Resolved from the text manager interop assembly only, with no versioned fallbacks.
        /// </summary>
        private static Type TextSpanType
        {
            get 
            {
                if (g_TextSpanType == null)
                    g_TextSpanType = ReflectionUtils.GetType("Microsoft.VisualStudio.TextManager.Interop.TextSpan", "Microsoft.VisualStudio.TextManager.Interop");
                return g_TextSpanType;
            }
        }

        private static Type VsTextLinesType
        {
            get 
            {
                if (g_VsTextLinesType == null)
                    g_VsTextLinesType = ReflectionUtils.GetType("Microsoft.VisualStudio.TextManager.Interop.IVsTextLines", "Microsoft.VisualStudio.TextManager.Interop");
                return g_VsTextLinesType;
            }
        }

        private static Type VsTextViewType
        {
            get 
            {
                if (g_VsTextViewType == null)
                    g_VsTextViewType = ReflectionUtils.GetType("Microsoft.VisualStudio.TextManager.Interop.IVsTextView", "Microsoft.VisualStudio.TextManager.Interop");
                return g_VsTextViewType;
            }
        }

        /// <summary>
        /// Looks up the EditArray constructor whose parameters match the signature in the comment
        /// below; a null result makes NewEditArray return null.
        /// </summary>
        private static ConstructorInfo GetEditArrayConstructor()
        {
            if (g_EditArrayConstructor == null)
            {
                g_EditArrayConstructor = GetEditArrayType().GetConstructor(new Type[] 
                {
                    // public EditArray(Source source, IVsTextView buffer, bool isUndoable, string undoText)
                    GetSourceType(),
                    VsTextViewType,
                    typeof(bool),
                    typeof(string)
                });
            }
            return g_EditArrayConstructor;
        }

        /// <summary>
        /// Finds the GetSource overload that takes an IVsTextLines, used to obtain the Source
        /// object for this buffer.
        /// </summary>
        private static MethodInfo GetGetSourceMethod()
        {
            if (g_GetSourceMethod == null)
                g_GetSourceMethod = GetLanguageServiceType().GetMethod("GetSource", new Type[] { VsTextLinesType });
            return g_GetSourceMethod;
        }

        private static MethodInfo GetReformatSpanMethod()
        {
            if (g_ReformatSpanMethod == null)
                g_ReformatSpanMethod = GetSourceType().GetMethod("ReformatSpan", new Type[] { GetEditArrayType(), TextSpanType });
            return g_ReformatSpanMethod;
        }

        /// <summary>
        /// Looked up by name alone, without a parameter list.
        /// </summary>
        private static MethodInfo GetApplyEditsMethod()
        {
            if (g_ApplyEditsMethod == null)
                g_ApplyEditsMethod = GetEditArrayType().GetMethod("ApplyEdits");
            return g_ApplyEditsMethod;
        }

        /// <summary>
        /// Picks the parameterless Dispose overload specifically.
        /// </summary>
        private static MethodInfo GetDisposeMethod()
        {
            if (g_DisposeMethod == null)
                g_DisposeMethod = GetEditArrayType().GetMethod("Dispose", System.Type.EmptyTypes);
            return g_DisposeMethod;
        }

        /// <summary>
        /// Logs and swallows any exception so that disposing on a failure path does not replace the
        /// Failure result with an exception.
        /// </summary>
        private static void DisposeEditArray(object editArray)
        {
            MethodInfo disposeMethod = GetDisposeMethod();
            if (disposeMethod == null)
                return;
            try
            {
                disposeMethod.Invoke(editArray, null);
            }
            catch (Exception ex)
            {
                Log.SendException("Exception occurred while invoking Microsoft.VisualStudio.Package.EditArray.Dispose()", ex);
            }
        }

        /// <summary>
        /// Exceptions thrown inside the invoked GetSource reach the caller wrapped by reflection,
        /// since this method does not catch them.
        /// </summary>
        private object GetSource(object languageServiceObj, IVsTextLines buffer)
        {
            MethodInfo method = GetGetSourceMethod();
            return method != null ? method.Invoke(languageServiceObj, new object[] { buffer }) : null;
        }

        /// <summary>
        /// Uses the first active view on the buffer; when none is active the edit array is built
        /// with a null view. The true and "Format" arguments make the edits undoable under that
        /// undo name.
        /// </summary>
        private static object NewEditArray(object sourceObj, IVsTextLines buffer)
        {
            ConstructorInfo constructorInfo = GetEditArrayConstructor();
            if (constructorInfo == null)
                return null;
            IVsTextView textView = null;
            foreach (DevExpress.CodeRush.Core.TextView candidate in CodeRush.TextViews.GetTextViewsForBuffer(buffer))
            {
                if (!candidate.IsActive)
                    continue;
                textView = candidate.VsTextView;
                break;
            }
            return constructorInfo.Invoke(new object[] { sourceObj, textView, true, "Format" });
        }

        /// <summary>
        /// Runs the managed-package format sequence by reflection: get the Source for this buffer,
        /// let it fill an edit array with ReformatSpan, apply the edits, then dispose the array;
        /// every failure after the array exists disposes it before returning Failure.
        /// </summary>
        private FormatResult FormatWithReflection(object languageServiceObj, SourceRange range)
        {
            {
                if (languageServiceObj == null)
                    return FormatResult.Failure;
                object sourceObj = GetSource(languageServiceObj, m_VsBuffer);
                if (sourceObj == null)
                    return FormatResult.Failure;
                MethodInfo reformatSpanMethod = GetReformatSpanMethod();
                if (reformatSpanMethod == null)
                    return FormatResult.Failure;
                object editArray = NewEditArray(sourceObj, m_VsBuffer);
                if (editArray == null)
                    return FormatResult.Failure;
                // The span is built through the proxy so the value passed to ReformatSpan is an
                // instance of the TextSpan type resolved by reflection.
                TextSpanProxy textSpan = new TextSpanProxy();
                textSpan.SetRange(range);
                try
                {
                    reformatSpanMethod.Invoke(sourceObj, new object[] { editArray, textSpan.Instance });
                }
                catch (Exception ex)
                {
                    Log.SendException("Exception occurred while invoking Microsoft.VisualStudio.Package.Source.ReformatSpan()", ex);
                    DisposeEditArray(editArray);
                    return FormatResult.Failure;
                }
                MethodInfo applyEditsMethod = GetApplyEditsMethod();
                if (applyEditsMethod == null)
                {
                    DisposeEditArray(editArray);
                    return FormatResult.Failure;
                }
                try
                {
                    applyEditsMethod.Invoke(editArray, null);
                }
                catch (Exception ex)
                {
                    Log.SendException("Exception occurred while invoking Microsoft.VisualStudio.Package.EditArray.ApplyEdits()", ex);
                    DisposeEditArray(editArray);
                    return FormatResult.Failure;
                }
                // The final Dispose is done inline instead of through DisposeEditArray, so a
                // failure here returns Failure even though the edits have already been applied.
                MethodInfo disposeMethod = GetDisposeMethod();
                if (disposeMethod == null)
                    return FormatResult.Failure;
                try
                {
                    disposeMethod.Invoke(editArray, null);
                }
                catch (Exception ex)
                {
                    Log.SendException("Exception occurred while invoking Microsoft.VisualStudio.Package.EditArray.Dispose()", ex);
                    return FormatResult.Failure;
                }
            }
            return FormatResult.Success;
        }

        /// <summary>
        /// Determines whether the buffer's language service does not support the IVsLanguageTextOps interface and
        /// cannot be formatted via reflection since the Format() method of that language service does not do anything.
        /// </summary>
        /// <returns>'true' if the buffer's language service does not support IVsLanguageTextOps and should not be reflectively formatted, otherwise 'false'.</returns>
        private bool IsNotSupportedLanguageInfo()
        {
            // {a764e898-518d-11d2-9a89-00c04f79efc3} is the language ID of the Script Editor (SqlLanguageService class, which derives from Babel.SqlLanguageService).
            Guid scriptEditor = new Guid("{a764e898-518d-11d2-9a89-00c04f79efc3}");

            // Only this one language ID is excluded; any other ID, including the empty one,
            // returns false.
            Guid languageId = LanguageServiceId;


            if (languageId == scriptEditor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches the active solution's projects for a source file matching FullName and stops at
        /// the first match; returns false when no project has the file or the formatter reports
        /// failure, which lets Format fall back to the language service.
        /// </summary>
        private bool ApplyInternalFormatting(SourceRange range)
        {
            SourceFile sourceFile = null;

            foreach (ProjectElement csproject in CodeRush.Source.ActiveSolution.ProjectElements)
            {
                sourceFile = csproject.FindDiskFile(FullName);
                if (sourceFile != null)
                    break;
            }

            if (sourceFile == null)
                return false;

            return CodeRush.CodeStyle.Formatting.Format(sourceFile, range);
        }

        /// <summary>
        /// Formats a range in the text buffer.
        /// </summary>
        /// <param name="range">Range of the text buffer to format.</param>
        /// <returns>FormatResult.</returns>
        public FormatResult Format(SourceRange range)
        {
            // Strategy order: the solution's own formatter, then the exclusion check, then
            // IVsLanguageTextOps, then reflection for managed-package services on VS2005 or later;
            // the internal formatter receives the range before any clamping.
            if (ApplyInternalFormatting(range))
                return FormatResult.Success;

            if (IsNotSupportedLanguageInfo())
                return FormatResult.Failure;

            // Check format range
            range = CorrectRangeAndReport(range);


            IVsLanguageInfo languageInfo = GetVsLanaguageInfo();
            IVsLanguageTextOps languageTextOps = languageInfo as IVsLanguageTextOps;  // VS .NET only
            if (languageTextOps == null)
            {
                // Without IVsLanguageTextOps, only a managed-package language service on VS2005 or
                // later can still be formatted; anything else fails.
                if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) && IsMpfLanguageService(languageInfo))
                    return FormatWithReflection(languageInfo, range);
                return FormatResult.Failure;
            }

            IVsTextLayer textLayer = m_VsBuffer as IVsTextLayer;
            if(textLayer == null)
                return FormatResult.Failure;

            // BeginFormat makes the document service report formatting in progress, which
            // OnChangeLineText reads to leave edit points unmoved; EndFormat runs in finally so
            // the flag is cleared on every exit.
            CodeRush.Documents.BeginFormat();
            try
            {
                TextSpan[] span = new TextSpan[1];
                // The range's LogicalRange is converted to a single 0-based TextSpan for the
                // language service.
                span[0] = TextSpanFromSourceRange(range.LogicalRange);

                if (HResult.Succeeded(languageTextOps.Format(textLayer, span)))
                    return FormatResult.Success;
            }
            catch
            {
                // Any exception from the language service becomes Failure rather than propagating.
                return FormatResult.Failure;
            }
            finally
            {
                CodeRush.Documents.EndFormat();
            }


            // Reached when the language service's Format returns a failing HRESULT.
            return FormatResult.Failure;
        }
        #endregion Support for ITextBuffer.Format

        #region Support for ITextBuffer.NewCompoundAction

        public ICompoundAction NewCompoundAction(string description)
        {
            // Defaults to not saving the selection.
            return NewCompoundAction(description, false);
        }

        public ICompoundAction NewCompoundAction(string description, bool saveSelection)
        {
            // Returns null after logging when the buffer lacks IVsCompoundAction, so callers must
            // check the result before using it.
            if(!ComUtilities.HasInterface<IVsCompoundAction>(m_VsBuffer))
            {
                Log.SendErrorWithStackTrace("Text buffer does not support IVsCompoundAction.");
                return null;
            }
            return new TextBufferCompoundAction(this, description, saveSelection);
        }

        #endregion Support for ITextBuffer.NewCompoundAction

        public ITextEditPoint NewEditPoint(int line, int offset)
        {
            // The coordinates are passed to the new edit point as given, without clamping here.
            return new TextEditPoint(this, line, offset);
        }

        #region Support for ITextBuffer.LockDocument and ITextBuffer.UnlockDocument

        /// <summary>
        /// Returns a snapshot of the document's read and edit lock counts, or null after logging
        /// when the table lookup fails; the doc-data reference from the lookup is released before
        /// returning.
        /// </summary>
        public IDocumentInfo GetDocumentInfo()
        {
            uint flags;
            uint readLocks;
            uint editLocks;
            string fullName;
            IVsHierarchy hierarchy;
            uint itemId;
            IntPtr data;
            
            int hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo((uint)this.DocCookie, out flags, out readLocks, out editLocks, out fullName, out hierarchy, out itemId, out data);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) return from IVsRunningDocumentTable.GetDocumentInfo() for 0x{1:x8}.", hr, this.DocCookie);
                return null;
            }
            Marshal.Release(data);
            return new DocumentInfo(this.DocCookie, (int) readLocks, (int) editLocks);
        }

        #endregion Support for ITextBuffer.LockDocument

        #region Properties

        public int Index
        {
            get { return m_Index; }
        }

        public string FullName
        {
            get { return m_FullName; }
        }

        /// <summary>
        /// Requires exactly S_OK and a non-empty ID, whereas LanguageServiceId accepts any
        /// non-failing HRESULT.
        /// </summary>
        public bool HasLanguageService
        {
            get 
            {
                Guid languageId;
                return (m_VsBuffer.GetLanguageServiceID(out languageId) == HResult.S_OK && languageId != Guid.Empty);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the buffer has been released or the call fails;
        /// GetVsLanaguageInfo treats that as "no language service".
        /// </summary>
        public Guid LanguageServiceId
        {
            get
            {
                if (m_VsBuffer == null)
                {
                    Log.SendErrorWithStackTrace("m_VsBuffer is null inside call to TextBuffer.get_LanguageServiceId().");
                    return Guid.Empty;
                }
                Guid languageId;
                int hr = m_VsBuffer.GetLanguageServiceID(out languageId);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLanguageServiceID().", hr);
                    return Guid.Empty;
                }
                return languageId;
            }
        }

        /// <summary>
        /// True while at least one OnReplace call is in progress.
        /// </summary>
        public bool IsChanging
        {
            get { return m_IsChanging > 0; }
        }

        /// <summary>
        /// Tests the modified bit of the buffer state flags; a null buffer or a failed call reads
        /// as not modified.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if (m_VsBuffer == null)
                {
                    Log.SendErrorWithStackTrace("m_VsBuffer is null inside call to TextBuffer.get_IsModified().");
                    return false;
                }
                uint stateFlags;
                int hr = m_VsBuffer.GetStateFlags(out stateFlags); // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetStateFlags().", hr);
                    return false;
                }
                return ((stateFlags & (uint)BUFFERSTATEFLAGS.BSF_MODIFIED) == (uint)BUFFERSTATEFLAGS.BSF_MODIFIED);
            }
        }

        /// <summary>
        /// True if either the file-system or the user read-only flag is set; a failed call reads as
        /// writable.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                uint stateFlags;
                int hr = m_VsBuffer.GetStateFlags(out stateFlags); // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetStateFlags().", hr);
                    return false;
                }
                return ((stateFlags & (uint) BUFFERSTATEFLAGS.BSF_FILESYS_READONLY) == (uint) BUFFERSTATEFLAGS.BSF_FILESYS_READONLY) ||
                       ((stateFlags & (uint) BUFFERSTATEFLAGS.BSF_USER_READONLY) == (uint) BUFFERSTATEFLAGS.BSF_USER_READONLY);
            }
        }

        /// <summary>
        /// Reports only the user read-only flag, ignoring the file-system flag that IsReadOnly also
        /// tests.
        /// </summary>
        public bool IsUserReadOnly
        {
            get
            {
                uint stateFlags;
                int hr = m_VsBuffer.GetStateFlags(out stateFlags); // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetStateFlags().", hr);
                    return false;
                }
                return ((stateFlags & (uint) BUFFERSTATEFLAGS.BSF_USER_READONLY) == (uint) BUFFERSTATEFLAGS.BSF_USER_READONLY);
            }
        }

        /// <summary>
        /// Returns 0 for a released buffer or a failed call; CorrectCoordinate and GetLineLength
        /// use this value as the upper line bound.
        /// </summary>
        public int LineCount
        {
            get
            {
                if (m_VsBuffer == null)
                {
                    Log.SendErrorWithStackTrace("m_VsBuffer is null inside call to TextBuffer.LineCount.");
                    return 0;
                }
                int result;
                int hr = m_VsBuffer.GetLineCount(out result);  // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLineCount().", hr);
                    return 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Converts the buffer's 0-based last line and end index to a 1-based range from (1,1); a
        /// buffer whose last line has index 1 and four characters gives (1,1)-(2,5).
        /// </summary>
        public SourceRange Range
        {
            get 
            {
                int lastLine;
                int endOffset;
                int hr = m_VsBuffer.GetLastLineIndex(out lastLine, out endOffset); // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetLastLineIndex().", hr);
                    return SourceRange.Empty;
                }
                return new SourceRange(1, 1, (lastLine + 1), (endOffset + 1));
            }
        }

        /// <summary>
        /// Character count of the whole buffer, used by Text to size its native buffer; 0 on
        /// failure.
        /// </summary>
        public int Size
        {
            get
            {
                int result;
                int hr = m_VsBuffer.GetSize(out result); // We don't handle custom code coloring languages.
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextLines.GetSize().", hr);
                    return 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Allocates len + 1 UTF-16 units and writes a zero terminator at byte len * 2, so
        /// PtrToStringUni stops after exactly len characters; for 10 characters that is 22 bytes
        /// with the terminator at byte 20. The memory is freed in finally.
        /// </summary>
        public string Text
        {
            get
            {
                int len = this.Size;
                if (len == 0)
                    return string.Empty;
                IVsTextStream textStream = m_VsBuffer as IVsTextStream; // We don't handle custom code coloring languages.
                if (textStream == null)
                {
                    Log.SendErrorWithStackTrace("Buffer does not implement IVsTextStream.");
                    return string.Empty;
                }
                IntPtr pszText = Marshal.AllocCoTaskMem((len + 1) * 2);
                Marshal.WriteInt16(pszText, len * 2, 0);

                try
                {
                    int hr = textStream.GetStream(0, len, pszText);
                    if (HResult.Failed(hr))
                    {
                        Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsTextStream.GetStream().", hr);
                        return string.Empty;
                    }
                    return Marshal.PtrToStringUni(pszText);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pszText);
                }
            }
        }

        /// <summary>
        /// Edits are allowed when no debugger service is available; otherwise the debugger must
        /// answer exactly S_OK for this buffer's language service ID.
        /// </summary>
        public bool AllowEditsWhileDebugging
        {
            get
            {
                IVsDebugger debuggerSvc = VisualStudioServices.VsShellDebugger;
                if (debuggerSvc == null)
                    return true;
                Guid langSvcGuid = this.LanguageServiceId;
                return debuggerSvc.AllowEditsWhileDebugging(ref langSvcGuid) == HResult.S_OK;
            }
        }

        /// <summary>
        /// Number of distinct frames registered through AddWindow and not yet removed.
        /// </summary>
        public int WindowCount
        {
            get
            {
                if (m_Windows == null)
                    return 0;
                return m_Windows.Count;
            }
        }

        /// <summary>
        /// Explicit interface form returning the same manager as UndoManager, null when the buffer
        /// had no OLE undo manager.
        /// </summary>
        ITextBufferUndoManager ITextBuffer.UndoManager
        {
            get { return m_UndoManager; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are raised once by Dispose and the list is then cleared, so adding a handler
        /// after disposal has no effect.
        /// </summary>
        public event TextBufferDisposingEventHandler Disposing
        {
            add { m_Disposing += value; }
            remove { m_Disposing -= value; }
        }

        #endregion Events

        /// <summary>
        /// Field initializer guarantees the lock object exists before any Dispose call, including
        /// the one from the finalizer; it is per instance, so disposing one buffer never blocks
        /// another.
        /// </summary>
        private object m_DisposeLock = new object();
    }
}
