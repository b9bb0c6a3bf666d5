/*
 * Wraps a debugger document context, reading its statement start and end positions once at
 * construction and fetching the source file name lazily on first request. Dispose releases the COM
 * object once; later calls do nothing.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    class DocumentContext : IDisposable
    {
        private readonly IDebugDocumentContext2 documentContext;
        private bool disposed;
        string sourceFileName;

        public DocumentContext(IDebugDocumentContext2 documentContext)
        {
            this.documentContext = documentContext;
            // GetStatementRange fills one-element arrays. The positions are copied into read-only
            // properties, so later reads do not call the engine.
            TEXT_POSITION[] startPosition = new TEXT_POSITION[1];
            TEXT_POSITION[] endPosition = new TEXT_POSITION[1];
            documentContext.GetStatementRange(startPosition, endPosition);

            var _start = startPosition[0];
            StartLine = _start.dwLine;
            StartColumn = _start.dwColumn;

            var _end = endPosition[0];
            EndLine = _end.dwLine;
            EndColumn = _end.dwColumn;
        }

        string GetSourceFileName()
        {
            if (documentContext == null)
                return string.Empty;

            string documentName;
            documentContext.GetName(enum_GETNAME_TYPE.GN_FILENAME, out documentName);
            return documentName;
        }

        public string SourceFileName
        {
            get
            {
                // The name is cached only when non-empty, so an empty or null result is fetched
                // again on the next access. Without a context it is string.Empty.
                if (string.IsNullOrEmpty(sourceFileName))
                    sourceFileName = GetSourceFileName();
                return sourceFileName;
            }
        }

        public uint StartLine { get; }
        public uint StartColumn { get; }
        public uint EndLine { get; }
        public uint EndColumn { get; }
        public IDebugDocumentContext2 VisualStudioDocumentContext { get { return documentContext; } }

        public void Dispose()
        {
            if (disposed)
                return;
            if (documentContext != null && Marshal.IsComObject(documentContext))
                Marshal.ReleaseComObject(documentContext);
            disposed = true;
        }
    }
}
