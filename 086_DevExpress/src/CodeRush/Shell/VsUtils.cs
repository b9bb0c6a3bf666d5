/*
 * Bridges Visual Studio text APIs and the structural parser. It converts between zero-based
 * TextSpan and one-based SourceRange coordinates and finds a file's text buffer through the
 * running document table, returning null when any step fails.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Runtime.InteropServices;
using CoreLog = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace DevExpress.CodeRush.Shell {
	public static class VsUtils {
		public static SourceRange ToSourceRange(TextSpan span) {
			return new SourceRange(span.iStartLine + 1, span.iStartIndex + 1,
				span.iEndLine + 1, span.iEndIndex + 1);
		}
		public static TextSpan ToTextSpan(SourceRange range) {
			return new TextSpan {
				iStartLine = range.Start.Line - 1,
				iStartIndex = range.Start.Offset - 1,
				iEndLine = range.End.Line - 1,
				iEndIndex = range.End.Offset - 1
			};
		}
		public static IVsTextLines FindTextBuffer(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return null;
			var table = Services.GetService<SVsRunningDocumentTable, IVsRunningDocumentTable>();
			if (table == null)
				return null;
			IVsHierarchy hier;
			uint itemid;
			IntPtr pDocData;
			uint cookie;
			// RDT_NoLock looks the document up without taking a lock. A zero pDocData skips the
			// block below and leaves the result null.
			int err = table.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, filePath, out hier, out itemid, out pDocData, out cookie);
			if (HResult.Failed(err)) {
				CoreLog.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsRunningDocumentTable.FindAndLockDocument().", err);
				return null;
			}
			IVsTextLines textLines = null;
			if (pDocData != IntPtr.Zero) {
				object docData = Marshal.GetObjectForIUnknown(pDocData);
				Marshal.Release(pDocData);
				// The document data may be the text buffer itself or an IVsTextBufferProvider, so
				// IVsTextLines is tried first. If GetTextBuffer fails, the result is reset to
				// null.
				textLines = docData as IVsTextLines;
				if (textLines == null) {
					var textBufferProvider = docData as IVsTextBufferProvider;
					if (textBufferProvider != null)
						if (HResult.Failed(textBufferProvider.GetTextBuffer(out textLines)))
							textLines = null;
				}
			}
			return textLines;
		}
	}
}
