/*
 * Wraps a debugger document context COM object and lazily reads its source file name and statement
 * range, caching each after the first non-empty read. Dispose releases the COM object once.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	internal class DebugDocumentContext : IDisposable
	{
		private bool _Disposed;
		private IDebugDocumentContext2 _DocumentContext;
		private string _SourceFileName;
		private SourceRange _StatementRange;
		
		/// <summary>
		/// The context may be null; both readers then return empty values.
		/// </summary>
		internal DebugDocumentContext(IDebugDocumentContext2 documentContext)
        {
            _DocumentContext = documentContext;
        }
        private string GetSourceFileName()
        {
            if (_DocumentContext == null)
                return string.Empty;

			string fileName;
            _DocumentContext.GetName(enum_GETNAME_TYPE.GN_FILENAME, out fileName);
            return fileName;
        }
        private SourceRange GetStatementRange()
        {
            if (_DocumentContext == null)
                return SourceRange.Empty;

			TEXT_POSITION[] beginPositions = new TEXT_POSITION[1];
			TEXT_POSITION[] endPositions = new TEXT_POSITION[1];
			_DocumentContext.GetStatementRange(beginPositions, endPositions);
			TEXT_POSITION beginPosition = beginPositions[0];
			TEXT_POSITION endPosition = endPositions[0];
			int beginLine = (int)beginPosition.dwLine;
			int beginColumn = (int)beginPosition.dwColumn;
			int endLine = (int)endPosition.dwLine;
			int endColumn = (int)endPosition.dwColumn;
            return new SourceRange(beginLine + 1, beginColumn + 1, endLine + 1, endColumn + 1);

        }

        internal string SourceFileName
        {
            get
            {
                // An empty name is not cached, so a context that yields none is queried again on
                // each access; the statement range below behaves the same way while empty.
                if (string.IsNullOrEmpty(_SourceFileName))
                    _SourceFileName = GetSourceFileName();

                return _SourceFileName;
            }
        }
        internal SourceRange StatementRange
        {
            get
            {
                if (_StatementRange.IsEmpty)
                    _StatementRange = GetStatementRange();

                return _StatementRange;
            }
        }

		public void Dispose()
		{
			if (_Disposed)
				return;
			// IsComObject guards the release because ReleaseComObject rejects objects that are not
			// COM objects; the flag makes a second Dispose do nothing.
			if (_DocumentContext != null && Marshal.IsComObject(_DocumentContext))
				Marshal.ReleaseComObject(_DocumentContext);
			_Disposed = true;
		}
	}
}
