using System;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A document open in the IDE, over its EnvDTE document. The running document table gives its
	/// cookie and doc data; text documents are TextDocuments.
	/// </summary>
	public class Document : DisposableObject {
		EnvDTE.Document _DocumentObject;
		string _FullName;
		ProjectElement _ProjectElement;
		bool _IsDisposed;
		bool _IsDisposing;
		readonly ObjectStorage _Storage = new ObjectStorage();
		protected int _DocCookie;
		protected object _DocData;

		protected internal Document(EnvDTE.Document document) {
			if (document == null)
				throw new ArgumentNullException("document");
			_DocumentObject = document;
			_FullName = document.FullName;
			FindInRunningDocumentTable(_FullName);
		}

		/// <summary>
		/// A TextDocument when the IDE document has a text document behind it, else a plain
		/// Document.
		/// </summary>
		public static Document NewDocument(EnvDTE.Document document) {
			if (document == null)
				throw new ArgumentNullException("document");
			if (document.Object("TextDocument") is EnvDTE.TextDocument)
				return new TextDocument(document);
			return new Document(document);
		}

		void FindInRunningDocumentTable(string fullName) {
			IVsRunningDocumentTable table = VisualStudioServices.VsRunningDocumentTable;
			if (table == null || string.IsNullOrEmpty(fullName))
				return;
			IVsHierarchy hierarchy;
			uint itemId;
			IntPtr docData;
			uint cookie;
			int hr = table.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fullName, out hierarchy, out itemId, out docData, out cookie);
			if (hr < 0 || cookie == 0)
				return;
			_DocCookie = (int)cookie;
			if (docData != IntPtr.Zero) {
				try {
					_DocData = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(docData);
				}
				finally {
					System.Runtime.InteropServices.Marshal.Release(docData);
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (_IsDisposed)
				return;
			_IsDisposing = true;
			try {
				if (disposing)
					_Storage.Clear();
				_DocumentObject = null;
				_DocData = null;
				_ProjectElement = null;
			}
			finally {
				_IsDisposing = false;
				_IsDisposed = true;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when the document becomes the active one, after the language and extension
		/// notices are raised.
		/// </summary>
		internal virtual void Activated() {
		}
		public void Activate() {
			if (_DocumentObject != null)
				_DocumentObject.Activate();
		}
		public void Close() {
			Close(vsSaveChanges.vsSaveChangesPrompt);
		}
		public void Close(vsSaveChanges save) {
			if (_DocumentObject != null)
				_DocumentObject.Close(save);
		}
		/// <summary>Reads the name again, after the IDE renamed the document.</summary>
		public void ResetFullName() {
			if (_DocumentObject != null)
				_FullName = _DocumentObject.FullName;
		}
		public virtual void SetProjectElement(ProjectElement project) {
			_ProjectElement = project;
		}
		/// <summary>False for files outside the projects the project services hold, such as miscellaneous files.</summary>
		public bool BelongsToValidProject() {
			return Project != null;
		}

		public EnvDTE.Document DocumentObject { get { return _DocumentObject; } }
		public int DocCookie { get { return _DocCookie; } }
		public object DocData { get { return _DocData; } }
		public string FullName { get { return _FullName; } }
		public string Name { get { return System.IO.Path.GetFileName(_FullName ?? string.Empty); } }
		public string Language {
			get { return _DocumentObject == null ? null : _DocumentObject.Language; }
		}
		public ProjectItem ProjectItem {
			get { return _DocumentObject == null ? null : _DocumentObject.ProjectItem; }
		}
		/// <summary>The project that holds the document, as the project services know it, or null.</summary>
		public Project Project {
			get {
				ProjectItem item = ProjectItem;
				if (item == null || CodeRush.Project == null)
					return null;
				return CodeRush.Project.GetProject(item.ContainingProject);
			}
		}
		/// <summary>The full path of the project file that holds the document, or an empty string.</summary>
		public string ProjectFileName {
			get {
				Project project = Project;
				return project == null ? string.Empty : project.FullName;
			}
		}
		public string ProjectName {
			get {
				Project project = Project;
				return project == null ? string.Empty : project.Name;
			}
		}
		public ProjectElement ProjectElement { get { return _ProjectElement; } }
		public Window ActiveWindow {
			get { return _DocumentObject == null ? null : _DocumentObject.ActiveWindow; }
		}
		public EnvDTE.Windows Windows {
			get { return _DocumentObject == null ? null : _DocumentObject.Windows; }
		}
		public object Selection {
			get { return _DocumentObject == null ? null : _DocumentObject.Selection; }
		}
		/// <summary>The indent the IDE's editor settings give the document's language.</summary>
		public int IndentSize {
			get {
				int size = ReadEditorSetting("IndentSize");
				return size > 0 ? size : 4;
			}
		}
		/// <summary>The width of a tab the IDE's editor settings give the document's language.</summary>
		public int TabSize {
			get {
				int size = ReadEditorSetting("TabSize");
				return size > 0 ? size : 4;
			}
		}
		int ReadEditorSetting(string name) {
			try {
				if (_DocumentObject == null || _DocumentObject.DTE == null || string.IsNullOrEmpty(Language))
					return 0;
				Properties properties = _DocumentObject.DTE.get_Properties("TextEditor", Language);
				return properties == null ? 0 : Convert.ToInt32(properties.Item(name).Value);
			}
			catch (Exception) {
				// A language the editor keeps no settings for has no such page.
				return 0;
			}
		}
		/// <summary>The folder of the document's file, ending with a separator.</summary>
		public string Path {
			get { return _DocumentObject == null ? string.Empty : _DocumentObject.Path; }
		}
		public bool ReadOnly {
			get { return _DocumentObject != null && _DocumentObject.ReadOnly; }
		}
		/// <summary>False while the document has changes not yet saved.</summary>
		public bool Saved {
			get { return _DocumentObject == null || _DocumentObject.Saved; }
		}
		public vsSaveStatus Save() {
			return Save(string.Empty);
		}
		/// <summary>Saves the document, under the given name when one is given.</summary>
		public vsSaveStatus Save(string fileName) {
			if (_DocumentObject == null)
				return vsSaveStatus.vsSaveCancelled;
			return _DocumentObject.Save(fileName ?? string.Empty);
		}
		/// <summary>Objects that plug-ins attach to the document by name.</summary>
		public ObjectStorage Storage { get { return _Storage; } }
		public bool IsDisposed { get { return _IsDisposed; } }
		public bool IsDisposing { get { return _IsDisposing; } }

		/// <summary>Objects stored by name; a name holds one object at a time.</summary>
		public sealed class ObjectStorage {
			readonly Dictionary<string, object> _Objects = new Dictionary<string, object>();
			internal ObjectStorage() {
			}
			public void AttachObject(string name, object attachment) {
				_Objects[name] = attachment;
			}
			public bool Contains(string name) {
				return _Objects.ContainsKey(name);
			}
			public object this[string name] {
				get { return GetObject(name); }
				set { AttachObject(name, value); }
			}
			public object GetObject(string name) {
				object result;
				_Objects.TryGetValue(name, out result);
				return result;
			}
			/// <summary>Removes the object stored under the name and returns it, or null.</summary>
			public object RemoveObject(string name) {
				object result = GetObject(name);
				_Objects.Remove(name);
				return result;
			}
			internal void Clear() {
				_Objects.Clear();
			}
		}
	}
}
