/*
 * Base for HTML report pages saved in the files manager's folder under the file name a subclass
 * returns from Name. CreatePage and CreateDeafultPage take body markup from the overridable
 * GetContent or GetDefaultContent, CreatePage(string) wraps it in an html shell linked to the
 * manager's stylesheet, and WritePage saves the result as UTF-8. FilePath, built from the folder
 * and Name, ties writing and RemoveFile to the same file.
 */
using System.IO;
using System.Text;

namespace CR_TrainingWindow {
	class FileReport  {
		FilesManager _FilesManager;
		public FileReport(FilesManager filesManager) {
			SetFilesManager(filesManager);
		}
      
		protected void SetFilesManager(FilesManager filesManager) {
			_FilesManager = filesManager;
		}
      
		protected void WritePage(string content) {
			if(string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(content))
				return;
			ProfilingHelper.Enter();
			// FileMode.Create replaces any existing file, and the encoding built with true
			// supplies a byte order mark that is written before the content bytes.
			using(FileStream fs = File.Open(FilePath, FileMode.Create, FileAccess.Write)) {
				UTF8Encoding encoding = new UTF8Encoding(true);
				byte[] pre = encoding.GetPreamble();
				fs.Write(pre, 0, pre.Length);
				byte[] data = encoding.GetBytes(content);
				fs.Write(data, 0, data.Length);
			}
            ProfilingHelper.Exit();
		}
      
		protected virtual string GetContent() {
			return string.Empty;
		}
		protected virtual string GetDefaultContent() {
			return string.Empty;
		}
		public static string GetDivBlock(string content, params string[] classStyleName) {
			if(content == null)
				return string.Empty;
			StringBuilder builder = new StringBuilder();
			builder.Append("<div");
			builder.Append(GetClassAttribute(classStyleName));
			builder.Append(">");
			builder.Append(content);
			builder.Append("</div>");
			return builder.ToString();
		}
		/// <summary>
		/// Returns null for a null array and an empty string as soon as any name is null or empty,
		/// which drops the whole attribute; each name gets a leading space, so ("A", "B") gives '
		/// class=" A B"'.
		/// </summary>
		protected static string GetClassAttribute(params string[] classStyleNames) {
			if(classStyleNames == null)
				return null;
			StringBuilder builder = new StringBuilder(" class=\"");
			foreach(string style in classStyleNames) {
				if(string.IsNullOrEmpty(style))
					return string.Empty;
				builder.Append(" ");
				builder.Append(style);
			}
			builder.Append("\"");
			return builder.ToString();
		}
		public virtual string Name {
			get {
				return string.Empty;
			}
		}
		public virtual bool CreateDeafultPage() {
			string content = GetDefaultContent();
			return CreatePage(content);
		}
		public virtual bool CreatePage() {
            ProfilingHelper.Enter();
            string content = GetContent();
            ProfilingHelper.Exit();
			return CreatePage(content);
		}
		/// <summary>
		/// Returns false without writing when there is no manager, no stylesheet name or no
		/// content, and true otherwise, though WritePage still writes nothing if FilePath is empty.
		/// </summary>
		protected bool CreatePage(string content) {
			if(_FilesManager == null)
				return false;
			string cssName = _FilesManager.CssName;
			if(string.IsNullOrEmpty(cssName) || string.IsNullOrEmpty(content))
				return false;
			// Enter comes after the early returns so that each Enter in this method is matched by
			// the Exit below.
			ProfilingHelper.Enter();
			var page = new StringBuilder();
			page.Append("<html>\r\n<head>\r\n<title></title>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"");
			page.Append(cssName);
			page.Append("\"> </head><body class=\"");
			page.Append("SchemeStyle");
			page.Append("\"><div class = \"container\">");
			page.Append(content);
			page.Append("</div></body></html>");
			WritePage(page.ToString());
            ProfilingHelper.Exit();
			return true;
		}
		public void RemoveFile() {
			string path = FilePath;
			if(string.IsNullOrEmpty(path))
				return;
			if(File.Exists(path)) {
				// A failed delete is logged and swallowed, so the exception does not reach the
				// caller.
				try {
					File.Delete(path);
				} catch (System.Exception e) {
					DevExpress.CodeRush.Diagnostics.ToolWindows.Log.SendExceptionSync(e);
				}
			}
		}
		public string FilePath {
			get {
				// Null when there is no manager, folder or Name; the base Name is empty, so only
				// subclasses that override it get a path.
				if(_FilesManager == null)
					return null;
				string path = _FilesManager.FolderPath;
				if(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(this.Name))
					return null;
				return Path.Combine(path, this.Name);
			}
		}
		public virtual bool IsLoading { get { return false; } }
	}
}
