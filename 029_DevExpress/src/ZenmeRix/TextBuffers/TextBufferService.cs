/*
 * Keeps a collection of TextBuffer objects that mirrors the text documents held in the Visual
 * Studio running document table (RDT). InitializeService seeds the collection from the RDT and
 * then from the open document windows, and then subscribes this service to RDT events. After that,
 * first-lock, last-unlock, rename and window show/hide notifications add, remove or rename
 * buffers, or attach and detach their frames. Lookups by cookie, full path, index, TextDocument or
 * active frame all read that one collection, and each add, remove and rename is announced through
 * EventNexus. m_Collection exists only between InitializeService and FinalizeService, so other
 * members rely on the service being initialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;

using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using HResult = DevExpress.ZenmeRix.Win32.HResult;
using __VSSELELEMID = Microsoft.VisualStudio.VSConstants.VSSELELEMID;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.TextBuffers
{
	internal partial class TextBufferService : Service, ITextBufferService, IVsRunningDocTableEvents3
	{
		public TextBufferService()
		{
		}

		/// <summary>
		/// Holds the tracked buffers; created in InitializeService and set to null in
		/// FinalizeService, and written both by the startup scan and by the RDT event handlers.
		/// </summary>
		private TextBufferCollection m_Collection;
		/// <summary>
		/// Owns the RDT event subscription that delivers the IVsRunningDocTableEvents callbacks
		/// below to this service.
		/// </summary>
		private IComConnectionPoint m_RunningDocumentTableConnectionPoint;

		#region Service Infrastructure Methods

		/// <summary>
		/// Creates the collection before anything else, because both the startup scan and the event
		/// callbacks that Advise turns on write into it.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause)
		{
			m_Collection = new TextBufferCollection();

			AddExistingTextBuffers();

			m_RunningDocumentTableConnectionPoint = new RunningDocumentTableConnectionPoint();
			m_RunningDocumentTableConnectionPoint.Advise(this);
		}

		/// <summary>
		/// Disposes every buffer, then stops RDT events before the collection is cleared and
		/// nulled, so that later callbacks do not reach a null m_Collection.
		/// </summary>
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			// Dispose each
			foreach (TextBuffer buffer in m_Collection)
				buffer.Dispose();


			m_RunningDocumentTableConnectionPoint.Unadvise();
			m_RunningDocumentTableConnectionPoint = null;

			// Clear and release collection
			m_Collection.Clear();
			m_Collection = null;
		}

		protected internal override string Name
		{
			get { return "TextBuffers"; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Walks the RDT cookies in batches, keeps only documents classified as text buffers, and
		/// counts those actually added. The finally block logs the count even when the enumerator
		/// cannot be obtained or an exception escapes.
		/// </summary>
		private void AddExistingTextBuffers()
		{
			int added = 0;

			Log.Send("ITextBufferService: Adding existing TextBuffers.");
			try
			{
				IEnumRunningDocuments ppEnum;
				int hr = VisualStudioServices.VsRunningDocumentTable.GetRunningDocumentsEnum(out ppEnum);
				if (HResult.Failed(hr))
				{
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsRunningDocumentTable.GetRunningDocumentsEnum().", hr);
					return;
				}

				uint[] rgelt = new uint[BULK_RDT_ENUM_GRAB];
				uint pceltFetched;
				// Stops when Next fails or fetches nothing; for example, 23 documents arrive as
				// batches of 10, 10 and 3, and then a fetch of 0 ends the loop.
				while (HResult.Succeeded(ppEnum.Next(BULK_RDT_ENUM_GRAB, rgelt, out pceltFetched)) && pceltFetched > 0)
				{
					for (int i = 0; i < pceltFetched; i++)
					{
						// Classifies the cookie through GetDocumentInfo; projects, solutions and
						// unknown documents are skipped here.
						DocumentInfo info = DocumentInfo.FromCookie((int)rgelt[i]);
						if (info.Type != DocumentType.TextBuffer)
							continue;

						// AddNewTextBuffer returns null for duplicates, filtered monikers or
						// unresolvable text lines, so added counts only new entries.
						if (AddNewTextBuffer(info) != null)
							added++;
					}
				}

				// Cold starts were failing sometimes on window heavy solutions because the RDT enum missed some text buffers.
				// The doc window enum seems to be more reliable.  What's odd is that there is no signficant overlap in what the two enums enumerate.
				// Everything that appears in IEnumWindowFrames doesn't usually appear in IEnumRunningDocuments.
				// Funny thing is IEnumWindowFrames would probably be more correctly enumerated *after* the RDT is done enumerating.
				AddExistingDocumentWindows();
			}
			finally
			{
				Log.SendMsg("ITextBufferService: Added {0} existing TextBuffers.", added);
			}
		}

		/// <summary>
		/// Enumerates document window frames, reads each frame's RDT cookie, and attaches the frame
		/// to the buffer with that cookie. Frames whose cookie has no tracked buffer are ignored,
		/// so this pass only helps buffers already added by the RDT scan.
		/// </summary>
		private void AddExistingDocumentWindows()
		{
			IEnumWindowFrames pEnum = null;
			int hr = VisualStudioServices.VsUIShell.GetDocumentWindowEnum(out pEnum);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsUIShell.GetDocumentWindowEnum().", hr);
				return;
			}

			IVsWindowFrame[] rgelt = new IVsWindowFrame[BULK_RDT_ENUM_GRAB];
			uint pceltFetched;
			while (HResult.Succeeded(pEnum.Next(BULK_RDT_ENUM_GRAB, rgelt, out pceltFetched)) && pceltFetched > 0)
			{
				for (int i = 0; i < pceltFetched; i++)
				{
					IVsWindowFrame windowFrame = rgelt[i];

					object mkDocumentProperty;
					hr = windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocCookie, out mkDocumentProperty);
					if (HResult.Failed(hr))
					{
						Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsWindowFrame.GetProperty().", hr);
						continue;
					}

					// The property arrives boxed; anything that is not a boxed int is skipped, so
					// the unboxing cast below cannot throw.
					if (mkDocumentProperty == null || mkDocumentProperty.GetType() != typeof(int))
						continue;

					TextBuffer buffer = m_Collection.FromDocCookie((int)mkDocumentProperty);
					if (buffer != null)
						buffer.AddWindow(windowFrame);
				}
			}
		}

		/// <summary>
		/// Resolves IVsTextLines either directly from the document data or through
		/// IVsTextBufferProvider.GetTextBuffer, where a failed HRESULT counts as no buffer. It
		/// returns null when no text lines can be found.
		/// </summary>
		private TextBuffer AddNewTextBuffer(DocumentInfo info)
		{
			if (info.Type != DocumentType.TextBuffer)
			{
				Log.SendWarningWithStackTrace("Tried to create TextBuffer for '{0}' but it is not a text buffer.", info.Moniker);
				return null;
			}

			IVsTextLines textLines = info.Data as IVsTextLines;
			if (textLines == null)
			{
				IVsTextBufferProvider textBufferProvider = info.Data as IVsTextBufferProvider;
				if (textBufferProvider != null)
				{
					int hr = textBufferProvider.GetTextBuffer(out textLines);
					if (HResult.Failed(hr))
						textLines = null;
				}
			}

			if (textLines == null)
			{
				Log.SendWarningWithStackTrace("Could not retrieve IVsTextLines for '{0}'", info.Moniker);
				return null;
			}

			//Don't want buffers we don't care about getting into the mix due to threading times spent iterating.
			if (info.Moniker.EndsWith(".g.i.vb") || info.Moniker.EndsWith(".g.i.cs") || info.Moniker.EndsWith(".i.cache"))
				return null;

			// Contains is tested with the new object, so for a duplicate the existing entry is
			// kept and no add event is raised.
			TextBuffer buffer = new TextBuffer(info.Cookie, info.Moniker, textLines);
			if (m_Collection.Contains(buffer))
				return null;

			m_Collection.Add(buffer);

			// Raised after Add, so handlers already find the buffer in the collection and in
			// Count.
			EventNexus.OnTextBufferAdded(new TextBufferAddedEventArgs(buffer));

			return buffer;
		}

		/// <summary>
		/// An untracked cookie is a no-op. Otherwise Removing is raised while the buffer is still
		/// in the collection, and Removed is raised after it has left.
		/// </summary>
		private void RemoveTextBuffer(int docCookie)
		{
			TextBuffer buffer = m_Collection.FromDocCookie(docCookie);
			if (buffer == null)
				return;

			EventNexus.OnTextBufferRemoving(new TextBufferRemovingEventArgs(buffer));

			m_Collection.Remove(buffer);

			EventNexus.OnTextBufferRemoved(new TextBufferRemovedEventArgs(buffer));
		}

		/// <summary>
		/// The collection's Rename returns the renamed buffer, or null when nothing is tracked
		/// under oldName; only a non-null result raises the event with both names.
		/// </summary>
		private void RenameTextBuffer(string oldName, string newName)
		{
			TextBuffer buffer = m_Collection.Rename(oldName, newName);
			if (buffer == null)
				return;

			EventNexus.OnTextBufferRenamed(new TextBufferRenamedEventArgs(buffer, oldName, newName));
		}

		#endregion

		#region ITextBufferService Members

		/// <summary>
		/// Returns null for cookies that are not tracked.
		/// </summary>
		public TextBuffer FromDocCookie(int docCookie)
		{
			if (!m_Collection.Contains(docCookie))
				return null;

			return m_Collection.FromDocCookie(docCookie);
		}

		/// <summary>
		/// A null document gives null; otherwise the lookup goes through the full-name indexer
		/// using FullName.
		/// </summary>
		public ITextBuffer FromTextDocument(TextDocument document)
		{
			if (document == null)
				return null;

			return this[document.FullName];
		}

		/// <summary>
		/// Converts the path to its long form before the lookup, so a short-form path finds the
		/// same key. For an untracked file it registers an invisible editor with caching enabled,
		/// asks for its IVsTextLines document data to force a load, and then reads the collection
		/// again.
		/// </summary>
		public ITextBuffer Open(string fileName)
		{
			fileName = NativeMethods.GetLongPathName(fileName);

			if (m_Collection.Contains(fileName))
				return m_Collection[fileName];

			IVsInvisibleEditorManager manager = VisualStudioServices.Query<SVsInvisibleEditorManager, IVsInvisibleEditorManager>();
			if (manager == null)
			{
				Log.SendErrorWithStackTrace("Could not retrieve IVsInvisibleEditorManager service.");
				return null;
			}

			IVsInvisibleEditor ppEditor;
			int hr = manager.RegisterInvisibleEditor(fileName, null, (uint)_EDITORREGFLAGS.RIEF_ENABLECACHING, null, out ppEditor);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Bad HRESULT ({0:x8}) returned from IVsInvisibleEditorManager.RegisterInvisibleEditor().", hr);
				return null;
			}

			// If a TextBuffer doesn't already exist, accessing this property should cause one to be created since the editor is now registered.
			IntPtr ppDocData = IntPtr.Zero;
			Guid riid = typeof(IVsTextLines).GUID;
			hr = ppEditor.GetDocData(0, ref riid, out ppDocData);

			// Yields whatever the collection holds under fileName after the load, which is null if
			// no buffer was added for that path.
			return m_Collection[fileName];
		}

		/// <summary>
		/// Each overload only builds a MultiFileCompoundAction; this one passes false for
		/// saveSelection.
		/// </summary>
		public ICompoundAction NewMultiFileCompoundAction(string description)
		{
			return NewMultiFileCompoundAction(description, false);
		}

		public ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection)
		{
			return new MultiFileCompoundAction(description, saveSelection);
		}

		public ICompoundAction NewMultiFileCompoundAction(string description, int topLine, SourceRange selection)
		{
			return new MultiFileCompoundAction(description, topLine, selection);
		}

		public ICompoundAction NewMultiFileCompoundAction(string description, int topLine, SourceRange selection, string fileName)
		{
			return new MultiFileCompoundAction(description, topLine, selection, fileName);
		}

		/// <summary>
		/// Gets the current document frame from the selection monitor, reads its moniker, and looks
		/// the moniker up in the collection. Each failed step logs and returns null.
		/// </summary>
		public ITextBuffer Active
		{
			get
			{
				object obj;
				int hr = VisualStudioServices.VsShellMonitorSelection.GetCurrentElementValue((uint)__VSSELELEMID.SEID_DocumentFrame, out obj);
				if (HResult.Failed(hr))
				{
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsMonitorSelection.GetCurrentElementValue(SEID_DocumentFrame).", hr);
					return null;
				}

				IVsWindowFrame windowFrame = obj as IVsWindowFrame;
				if (windowFrame == null)
				{
					Log.SendErrorWithStackTrace("Document frame returned from IVsMonitorSelection.GetCurrentElementValue(SEID_DocumentFrame) does not implement IVsWindowFrame.");
					return null;
				}

				object mkDocumentProperty;
				hr = windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out mkDocumentProperty);
				if (HResult.Failed(hr))
				{
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsWindowFrame.GetProperty(VSFPROPID_pszMkDocument).", hr);
					return null;
				}

				if (mkDocumentProperty == null)
				{
					Log.SendErrorWithStackTrace("mkDocument returned from IVsWindowFrame.GetProperty(VSFPROPID_pszMkDocument) is null.");
					return null;
				}

				if (mkDocumentProperty.GetType() != typeof(string))
				{
					Log.SendErrorWithStackTrace("mkDocument returned from IVsWindowFrame.GetProperty(VSFPROPID_pszMkDocument) is not of type string.");
					return null;
				}

				string mkDocument = (string)mkDocumentProperty;
				ITextBuffer buffer = m_Collection[mkDocument];
				if (buffer != null)
					return buffer;

				// Reached only when no buffer is tracked under the frame's moniker.
				if (SourceModelUtils.IsDXViewFile(mkDocument))
				{
					// This is probably a .viewxml file.  Check the Active *TextDocument* to see if it's something we can give back instead.
					// .viewshadowxml files are cached as true text and the user doesn't know the underlying .viewxml file is actually
					// still open.  We use a text buffer to keep the underlying file open in case anything changes on saving of the shadow file.
					TextDocument textDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
					if (textDocument != null && SourceModelUtils.IsDXViewShadowFile(textDocument.FullName))
						return textDocument;
				}

				// Here buffer is null, so a frame without a tracked buffer and without the
				// shadow-file fallback yields null.
				return buffer;
			}
		}

		#endregion

		#region Collection Members

		public int Count
		{
			get { return m_Collection.Count; }
		}

		/// <summary>
		/// Pass-through to the collection; the name indexer below is also the lookup used by
		/// FromTextDocument, Active and OnAfterDocumentWindowHide.
		/// </summary>
		public ITextBuffer this[int index]
		{
			get { return m_Collection[index]; }
		}

		public ITextBuffer this[string fullName]
		{
			get { return m_Collection[fullName]; }
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_Collection.GetEnumerator();
		}

		#endregion

		#region IVsRunningDocTableEvents3 Members

		/// <summary>
		/// The events interface requires every member; callbacks with nothing to do, like this one,
		/// just return S_OK.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnAfterSave(uint docCookie)
		{
			return HResult.S_OK;
		}

		/// <summary>
		/// Runs when a document gets its first lock; an untracked cookie is classified and added
		/// only if it is a text buffer.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			if (!m_Collection.Contains((int)docCookie))
			{
				DocumentInfo info = DocumentInfo.FromCookie((int)docCookie);
				if (info.Type == DocumentType.TextBuffer)
					AddNewTextBuffer(info);
			}

			return HResult.S_OK;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnBeforeSave(uint docCookie)
		{
			return HResult.S_OK;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
		{
			return HResult.S_OK;
		}

		/// <summary>
		/// Removes the buffer only when both remaining read and edit lock counts are zero and the
		/// cookie is tracked.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			if (dwReadLocksRemaining == 0 && dwEditLocksRemaining == 0 && m_Collection.Contains((int)docCookie))
				RemoveTextBuffer((int)docCookie);

			return HResult.S_OK;
		}

		#endregion

		#region IVsRunningDocTableEvents2 Members

		/// <summary>
		/// A value of 1 for fFirstShow marks the first showing; the frame is then attached to the
		/// buffer for that cookie.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
		{
			if (fFirstShow == 1)
			{
				TextBuffer buffer = m_Collection.FromDocCookie((int)docCookie);
				if (buffer != null)
					buffer.AddWindow(pFrame);
			}
			return HResult.S_OK;
		}

		/// <summary>
		/// Handles only a call with a zero cookie and a non-null frame, so the buffer is found
		/// through the frame's moniker instead of by cookie.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
		{
			if (docCookie == 0 && pFrame != null)
			{
				object mkDocumentProperty;
				int hr = pFrame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out mkDocumentProperty);
				if (HResult.Failed(hr))
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsWindowFrame.GetProperty().", hr);
				else if (mkDocumentProperty != null && mkDocumentProperty.GetType() == typeof(string))
				{
					TextBuffer buffer = m_Collection[(string)mkDocumentProperty];
					if (buffer != null)
						buffer.RemoveWindow(pFrame);
				}
			}

			return HResult.S_OK;
		}

		/// <summary>
		/// Masks out the moniker bit, so a change that also carries other attribute bits still
		/// counts as a rename when the cookie is tracked.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			// To rename, the caller must have an active write lock
			if ((grfAttribs & (uint)__VSRDTATTRIB.RDTA_MkDocument) == (uint)__VSRDTATTRIB.RDTA_MkDocument && m_Collection.Contains((int)docCookie))
				RenameTextBuffer(pszMkDocumentOld, pszMkDocumentNew);

			return HResult.S_OK;
		}

		#endregion

		#region Constants

		/// <summary>
		/// Batch size for the Next calls of both startup enumerations.
		/// </summary>
		private const int BULK_RDT_ENUM_GRAB = 10;

		private enum DocumentType
		{
			Unknown,
			TextBuffer,
			Project,
			Solution
		}

		/// <summary>
		/// Immutable snapshot of one RDT entry: its classification, cookie, lock counts, moniker
		/// and document data object.
		/// </summary>
		private struct DocumentInfo
		{
			/// <summary>
			/// Returned for cookie 0; it has Unknown type, so callers skip it.
			/// </summary>
			public static readonly DocumentInfo Empty = new DocumentInfo(DocumentType.Unknown, 0, 0, 0, null, null);

			private DocumentType m_Type;
			private int m_Cookie;
			private int m_ReadLocks;
			private int m_EditLocks;
			private string m_Moniker;
			private object m_Data;

			/// <summary>
			/// Used when GetDocumentInfo fails; the Unknown type makes every caller skip the entry.
			/// </summary>
			private DocumentInfo(int cookie)
				: this(DocumentType.Unknown, cookie, 0, 0, null, null)
			{
			}

			private DocumentInfo(DocumentType type, int cookie, int readLocks, int editLocks, string moniker, object data)
			{
				m_Type = type;
				m_Cookie = cookie;
				m_ReadLocks = readLocks;
				m_EditLocks = editLocks;
				m_Moniker = moniker;
				m_Data = data;
			}

			/// <summary>
			/// For example, a text buffer with cookie 42 and no moniker formats as "TextBuffer
			/// (0000002a): 'NULL'".
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0} ({1:x8}): '{2}'", m_Type, m_Cookie, m_Moniker != null ? m_Moniker : "NULL");
			}

			//Note that this method must be called from the UI thread.
			public static DocumentInfo FromCookie(int cookie)
			{
				// Cookie 0 returns Empty without querying the RDT.
				if (cookie == 0)
					return Empty;

				uint flags, readLocks, editLocks;
				string moniker;
				IVsHierarchy hierarchy;
				uint itemid;
				IntPtr pData;

				int hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo((uint)cookie, out flags, out readLocks, out editLocks, out moniker, out hierarchy, out itemid, out pData);
				if (HResult.Failed(hr))
				{
					LogBase<Log>.SendErrorWithStackTrace("IVsRunningDocumentTable failed for 0x{0:x8} (0x{1:x8}).", cookie, hr);
					return new DocumentInfo(cookie);
				}

				DocumentType documentType = DocumentType.Unknown;
				object data = null;
				// Wraps the returned IUnknown in a runtime callable wrapper kept in data, then
				// releases the pointer's own reference in finally; the wrapper keeps the object
				// alive.
				if (pData != IntPtr.Zero)
				{
					data = Marshal.GetObjectForIUnknown(pData);
					try
					{
						// Text buffer interfaces are tested first, so an object that also
						// implements IVsProject or IVsSolution is still classed as TextBuffer.
						if (ComUtilities.HasInterface<IVsTextBuffer>(pData) || ComUtilities.HasInterface<IVsTextBufferProvider>(pData))
							documentType = DocumentType.TextBuffer;
						else if (ComUtilities.HasInterface<IVsProject>(pData))
							documentType = DocumentType.Project;
						else if (ComUtilities.HasInterface<IVsSolution>(pData))
							documentType = DocumentType.Solution;
						else
							documentType = DocumentType.Unknown;
					}
					finally
					{
						Marshal.Release(pData);
					}
				}

				return new DocumentInfo(documentType, cookie, (int)readLocks, (int)editLocks, moniker, data);
			}

			public DocumentType Type
			{
				get { return m_Type; }
			}

			public int Cookie
			{
				get { return m_Cookie; }
			}

			public int ReadLocks
			{
				get { return m_ReadLocks; }
			}

			public int EditLocks
			{
				get { return m_EditLocks; }
			}

			public string Moniker
			{
				get { return m_Moniker; }
			}

			public object Data
			{
				get { return m_Data; }
			}
		}

		#endregion

		/// <summary>
		/// Guards AdviseRunningDocTableEvents and UnadviseRunningDocTableEvents with m_Hooked under
		/// a lock, so repeated Advise or Unadvise calls are no-ops.
		/// </summary>
		private class RunningDocumentTableConnectionPoint : IComConnectionPoint
		{
			/// <summary>
			/// Subscription cookie issued by the RDT; Unadvise needs it to end the subscription.
			/// </summary>
			private uint m_Cookie;
			private bool m_Hooked;

			#region IComConnectionPoint Members

			public void Advise(object sink)
			{
				if (sink == null)
					throw new ArgumentNullException("sink");

				// The service passes itself here, and it qualifies through
				// IVsRunningDocTableEvents3.
				if (!(sink is IVsRunningDocTableEvents))
					throw new ArgumentException("sink does not implement IVsRunningDocTableEvents", "sink");

				lock (this)
				{
					if (m_Hooked)
						return;

					// On failure m_Hooked stays false, so a later Advise call tries again.
					int hr = VisualStudioServices.VsRunningDocumentTable.AdviseRunningDocTableEvents((IVsRunningDocTableEvents)sink, out m_Cookie);
					if (HResult.Failed(hr))
					{
						Log.SendErrorWithStackTrace("Failed to advise IVsRunningDocTableEvents sink (0x{0:x8}).", hr);
						return;
					}

					m_Hooked = true;
				}
			}

			public void Unadvise()
			{
				lock (this)
				{
					if (!m_Hooked)
						return;

					// On failure m_Hooked stays true, so a later Unadvise call tries again with
					// the same cookie.
					int hr = VisualStudioServices.VsRunningDocumentTable.UnadviseRunningDocTableEvents(m_Cookie);
					if (HResult.Failed(hr))
					{
						Log.SendErrorWithStackTrace("Failed to unadvise IVsRunningDocTableEvents sink (0x{0:x8}).", hr);
						return;
					}
					m_Hooked = false;
				}
			}

			#endregion
		}
	}
}
