/*
 * Wraps a TextView and its IVsTextView so derived classes can read the buffer, caret, selection
 * and positions. Callers pass 1-based line and column values, which are turned into the 0-based
 * values the Visual Studio interop calls expect, and results are shifted back by one. Most helpers
 * get the buffer through GetBuffer and cast it to the stream, layer or lines interface they need,
 * giving null or zero when that fails. Caret reads flush pending view changes first, and text
 * insertion goes through the view's TextDocument.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Diagnostics.TextViews;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
    public abstract class TextViewObject : IDisposable {
        private TextView _TextView;
        private IVsTextView _VsTextView;

        /// <summary>
        /// A null view throws ArgumentNullException. The view's IVsTextView is read once here and
        /// reused by every helper below.
        /// </summary>
        public TextViewObject(TextView view) {
            if (view == null)
                throw new ArgumentNullException("view");
            _TextView = view;
            _VsTextView = _TextView.VsTextView;
        }

        /// <summary>
        /// Runs Dispose(false) so that overrides can tell finalizer cleanup apart from explicit
        /// disposal.
        /// </summary>
        ~TextViewObject() {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// If the 1-based point lies past the end of its line, it inserts as many spaces as the
        /// virtual-space count, so the point becomes real text. For example, 0-based column 7 on a
        /// four-character line leaves three virtual columns, so three spaces are inserted at the
        /// line end.
        /// </summary>
        protected void FillVirtualSpaceIfNeeded(int line, int column) {
            line--;
            column--;

            int offset;
            int virtualSpace;
            VsTextView.GetNearestPosition(line, column, out offset, out virtualSpace);

            if (virtualSpace <= 0)
                return;

            IVsTextStream textStream = GetStream();
            if (textStream == null)
                return;

            // ReplaceStream takes a raw pointer, so the spaces are marshaled to COM task memory.
            // The finally block frees that memory even when the call fails, and a replace length
            // of 0 inserts without deleting anything.
            IntPtr pWhiteSpace = Marshal.StringToCoTaskMemUni(new string(' ', virtualSpace));
            try {
                int hr = textStream.ReplaceStream(offset, 0, pWhiteSpace, virtualSpace);
                if (HResult.Failed(hr))
                    Log.SendError("Could not fill virtual spaces with white space");
            }
            finally {
                Marshal.FreeCoTaskMem(pWhiteSpace);
            }
        }

        /// <summary>
        /// Logs and returns null on failure, so callers must check for null before using the
        /// buffer.
        /// </summary>
        protected IVsTextLines GetBuffer() {
            IVsTextLines buffer;
            int hr = VsTextView.GetBuffer(out buffer);
            if (HResult.Failed(hr)) {
                Log.SendError("TextViewObject.GetBuffer: Could not get buffer from text view.");
                return null;
            }
            return buffer;
        }

        protected IVsTextLayer GetBufferLayer() {
            return GetBuffer() as IVsTextLayer;
        }

        /// <summary>
        /// Returns 0 when no buffer is available, which callers cannot tell apart from an empty
        /// buffer.
        /// </summary>
        protected int GetBufferSize() {
            IVsTextLines buffer = GetBuffer();
            if (buffer == null)
                return 0;
            int bufferSize;
            buffer.GetSize(out bufferSize);
            return bufferSize;
        }

        /// <summary>
        /// Flushes open view changes so the caret reflects pending edits. The values returned are
        /// 0-based, which is why InsertText adds one to each.
        /// </summary>
        protected void GetCaretPos(out int line, out int column) {
            if (TextView.ViewChangeOpen)
                TextView.FlushViewChanges();
            VsTextView.GetCaretPos(out line, out column);
        }

        protected IVsLanguageInfo GetLanguageInfo() {
            IVsTextLines buffer = GetBuffer();
            if (buffer == null) return null;

            Guid languageGuid;
            int hr = buffer.GetLanguageServiceID(out languageGuid);
            if (HResult.Failed(hr)) {
                Log.SendError("TextViewObject.GetLanguageInfo: Could not get GUID of language service from underlying text buffer.");
                return null;
            }
            // An empty GUID means the buffer has no language service, so nothing is queried.
            if (languageGuid == Guid.Empty)
                return null;
            return VisualStudioServices.QueryLanguageService(languageGuid);
        }

        /// <summary>
        /// Returns a 1-based stream offset, which is the 0-based offset plus one. Virtual space is
        /// dropped, so a column past the line end maps to the line end.
        /// </summary>
        protected int GetNearestPosition(int line, int column) {
            line--;
            column--;

            int offset;
            int virtualSpace;
            VsTextView.GetNearestPosition(line, column, out offset, out virtualSpace);
            offset++;
            return offset;
        }

        protected IVsTextStream GetStream() {
            return GetBuffer() as IVsTextStream;
        }

        /// <summary>
        /// lineNumber is 1-based, and lineData needs at least one element. The line data is
        /// released in finally only after the text has been copied out. It returns an empty string
        /// on failure or when there is no text pointer.
        /// </summary>
        protected string GetTextFromLineData(IVsTextLines buffer, int lineNumber, LINEDATA[] lineData) {
            int hr = buffer.GetLineData(lineNumber - 1, lineData, null);
            if (HResult.Failed(hr)) {
                Log.SendStackTrace(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Error, "Could not get text for line, {0}.", lineNumber);
                return string.Empty;
            }
            try {
                LINEDATA item = lineData[0];
                if (item.pszText == IntPtr.Zero)
                    return string.Empty;
                else
                    return Marshal.PtrToStringUni(item.pszText, item.iLength);
            }
            finally {
                buffer.ReleaseLineData(lineData);
            }
        }

        /// <summary>
        /// Returns null when the view is not layered or the topmost layer cannot be read.
        /// </summary>
        protected IVsTextLayer GetTopLayer() {
            IVsLayeredTextView layeredTextView = VsTextView as IVsLayeredTextView;
            if (layeredTextView == null) {
                Log.SendError("TextViewObject.GetTopLayer: Could not cast TextView to IVsLayeredTextView.");
                return null;
            }
            IVsTextLayer textLayer;
            int hr = layeredTextView.GetTopmostLayer(out textLayer);
            if (HResult.Failed(hr)) {
                Log.SendError("TextViewObject.GetTopLayer: Could not get top text layer from TextView.");
                return null;
            }
            return textLayer;
        }

        /// <summary>
        /// Gives the number of columns the point lies beyond its line's real end, or 0 when the
        /// point is inside the text.
        /// </summary>
        protected int GetVirtualSpaces(int line, int column) {
            line--;
            column--;

            int offset;
            int virtualSpace;
            VsTextView.GetNearestPosition(line, column, out offset, out virtualSpace);
            return virtualSpace;
        }

        protected SourceRange InsertText(string text) {
            int line;
            int column;
            GetCaretPos(out line, out column);
            return TextDocument.InsertText(line + 1, column + 1, text);
        }

        protected SourceRange InsertText(SourcePoint start, SourcePoint end, string text) {
            return TextDocument.SetText(start, end, text);
        }

        protected SourceRange InsertText(SourceRange range, string text) {
            return TextDocument.SetText(range, text);
        }

        /// <summary>
        /// The member order matches the order of the slots that GetSelection fills in
        /// GetSelectionCoordinates, so a cast gives the array index.
        /// </summary>
        protected enum Coordinate { AnchorLine, AnchorColumn, ActiveLine, ActiveColumn };

        /// <summary>
        /// Resolves the point to a stream offset and then maps it back to a column, which clamps
        /// virtual columns. For example, 1-based column 10 on a four-character line gives back 5.
        /// </summary>
        protected int ColumnToOffset(int line, int column) {
            int offset = GetNearestPosition(line, column);
            int anchorLine, anchorOffset;
            VsTextView.GetLineAndColumn(offset - 1, out anchorLine, out anchorOffset);
            return anchorOffset + 1;
        }

        /// <summary>
        /// Exceptions from GetSelection are logged and swallowed. The array then stays all zeros,
        /// so RequestSelectionCoordinate returns 1.
        /// </summary>
        protected int[] GetSelectionCoordinates() {
            int[] intArray = new int[4];
            try {
                VsTextView.GetSelection(out intArray[0], out intArray[1], out intArray[2], out intArray[3]);
            }
            catch (Exception e) {
                Log.SendMsg("There was problem with VsTextView.GetSelection method " + e.Message);
            }
            return intArray;
        }

        protected int RequestSelectionCoordinate(Coordinate coord) {
            int[] coords = GetSelectionCoordinates();
            return coords[(int)coord] + 1;
        }
        /// <summary>
        /// The selection is always read once, but only the requested outputs are filled. The other
        /// outputs stay 0.
        /// </summary>
        protected void RequestSelectionCoordinates(bool getAnchorLine, bool getAnchorColumn,
            bool getActiveLine, bool getActiveColumn,
            out int anchorLine, out int anchorColumn, out int activeLine, out int activeColumn) {
            anchorLine = 0;
            anchorColumn = 0;
            activeLine = 0;
            activeColumn = 0;
            int[] coords = GetSelectionCoordinates();
            if (getAnchorLine)
                anchorLine = coords[(int)Coordinate.AnchorLine] + 1;
            if (getAnchorColumn)
                anchorColumn = coords[(int)Coordinate.AnchorColumn] + 1;
            if (getActiveLine)
                activeLine = coords[(int)Coordinate.ActiveLine] + 1;
            if (getActiveColumn)
                activeColumn = coords[(int)Coordinate.ActiveColumn] + 1;
        }
        protected IVsTextView VsTextView {
            get { return _VsTextView; }
        }
        public TextDocument TextDocument {
            get { return _TextView.TextDocument; }
        }
        protected TextView TextView {
            get { return _TextView; }
        }

        #region IDisposable Members

        /// <summary>
        /// GC.SuppressFinalize stops the finalizer from running Dispose(false) again after an
        /// explicit Dispose.
        /// </summary>
        void IDisposable.Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
