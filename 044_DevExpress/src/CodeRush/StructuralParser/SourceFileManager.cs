/*
 * Keeps the known source files as demand-loaded proxies and parses a file into a full tree when it
 * is asked for. The base DemandObjectManager holds the proxies. CreateObjectForProxy and both
 * GetParsedFile overloads pick a parser by file extension, read the text from disk or from the
 * open document, and parse it. They then copy timestamp, size, document and shared project name
 * across so the proxy and the parsed tree agree. The disk-file methods add, find, rename and
 * remove proxies keyed by path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;

using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.CodeRush.StructuralParser {
	public class SourceFileManager : DemandObjectManager, ISourceFileManager {
		private ILanguageService _LanguageService;

		/// <summary>
		/// A null language service throws here, because every parse needs it to pick a parser.
		/// </summary>
		public SourceFileManager(ILanguageService languageService) {
			if (languageService == null)
				throw new ArgumentNullException("languageService");
			this._LanguageService = languageService;
		}

		#region Internals
		/// <summary>
		/// Builds a new NodeList from the proxy keys on each call, so callers get a snapshot. With
		/// no proxies, NodeList.Empty is returned.
		/// </summary>
		private NodeList GetDiskFiles() {
			if (this.Proxies == null || this.Proxies.Count == 0)
				return NodeList.Empty;
			ArrayList filesArray = new ArrayList(this.Proxies.Keys);
			NodeList files = new NodeList();
			files.AddRange(filesArray);
			return files;
		}

		#region Source Readers
		/// <summary>
		/// Reads the file's current editor text by name. Returns null when no document services are
		/// registered.
		/// </summary>
		private ISourceReader GetDocumentCodeReader(SourceFile fileNode) {
			if (!ParserServices.HasDocumentServices)
				return null;

			IDocumentServices docSvc = ParserServices.DocumentServices;
			string fileCode = docSvc.GetText(fileNode.Name, false);
			return new SourceStringReader(fileCode);
		}

		/// <summary>
		/// Chooses where the source text comes from. Before VisualStudioVersion.VS2010, a
		/// background thread reads an existing file straight from disk. Otherwise editor text is
		/// used when document services exist and the call is not thread-handled. Failing that, the
		/// disk file is read if it exists, else the editor text. Any exception gives null, which
		/// ParseFile treats as nothing to parse.
		/// </summary>
		private ISourceReader GetSourceReader(SourceFile fileNode, bool threadHandling) {
			if (fileNode == null)
				return null;

			try {
				if ((VisualStudioManager.VersionLessThan(VisualStudioVersion.VS2010)) && (Thread.CurrentThread != null) && (Thread.CurrentThread.IsBackground) && (File.Exists(fileNode.Name)))
					return new SourceStringReader(fileNode.Name, Encoding.Default);

				if (ParserServices.HasDocumentServices && !threadHandling)
					return this.GetDocumentCodeReader(fileNode);

				if (File.Exists(fileNode.Name))
					return new SourceStringReader(fileNode.Name, Encoding.Default);
				else
					return this.GetDocumentCodeReader(fileNode);
			} catch {
				return null;
			}
		}
		#endregion

		#region ParseFile
		/// <summary>
		/// Builds a ParserContext and parses with the project's own parser when the project
		/// supports the extension, otherwise with the language parser. The finally block disposes
		/// the reader whether parsing succeeds or throws, unless it is already disposing or
		/// disposed.
		/// </summary>
		private LanguageElement ParseFile(ParserBase parser, SourceFile fileNode, bool threadHandling, string ext, ParsingMode mode) {
			if (parser == null || fileNode == null)
				return null;
			ISourceReader sourceReader = this.GetSourceReader(fileNode, threadHandling);
			if (sourceReader == null)
				return null;

			try {
				ParserContext context = new ParserContext();
				context.Document = fileNode.Document;
				context.Context = fileNode;
				context.SourceFile = fileNode;
				context.SourceReader = sourceReader;
				// Each mode flag is tested on its own bit, so comment binding and user-format
				// saving can be requested together.
				context.AllowCommentsInParseTree = (mode & ParsingMode.BindComments) == ParsingMode.BindComments;
				context.SaveUserFormat = (mode & ParsingMode.SaveUserFormat) == ParsingMode.SaveUserFormat;
				fileNode.SaveUserFormat = context.SaveUserFormat;
				context.AutoSetValues();

				ProjectElement project = fileNode.Project as ProjectElement;
				if (project != null && project.SupportFileExtension(ext))
					return project.Parse(context, sourceReader);
				else
					return parser.Parse(context, sourceReader);
			} finally {
				if (sourceReader != null && !sourceReader.IsDisposing && !sourceReader.IsDisposed)
					sourceReader.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Demand loading parses with comments bound and does not ask for the proxy to be replaced.
		/// </summary>
		protected override object CreateObjectForProxy(IDemandObjectProxy proxy) {
			return this.GetParsedFile(proxy, ParsingMode.BindComments, false);
		}

		/// <summary>
		/// Returns null for a proxy that is not a SourceFile, an unknown extension, a disabled
		/// language, or a parse that does not yield a SourceFile. When needReplaceObject is true,
		/// the parsed file replaces the proxy in the manager.
		/// </summary>
		internal object GetParsedFile(IDemandObjectProxy proxy, ParsingMode mode, bool needReplaceObject) {
			if (!(proxy is SourceFile))
				return null;

			SourceFile proxyFile = (SourceFile)proxy;

			string extension = Path.GetExtension(proxyFile.Name);
			ParserBase parser = this.LanguageService.GetParserFromFileExt(extension);
			if (parser == null)
				return null;
			if (this.LanguageService.IsLanguageDisabled(parser.Language))
				return null;

			// The parse works on the SourceFile the parser supplies, with the proxy's project and
			// document attached to it.
			SourceFile sourceFile = parser.GetSourceFile(proxyFile.Name);
			if (sourceFile == null)
				return null;
			ProjectElement project = proxyFile.Project as ProjectElement;
			if (project != null)
				sourceFile.AssignProject(project);
			IDocument document = proxyFile.Document;
			if (document != null)
				sourceFile.SetDocument(document);

			LanguageElement parsedFileElem = this.ParseFile(parser, sourceFile, proxyFile.IsThreadHandling, extension, mode);
			if (parsedFileElem is SourceFile) {
				// DateTime.MinValue and a size of 0 remain when the file is not on disk or cannot
				// be inspected. Errors here are swallowed, so a parse result is still returned.
				DateTime lastWriteTime = DateTime.MinValue;
				long fileSize = 0;
				try {
					FileInfo fInfo = new FileInfo(proxyFile.Name);
					if (fInfo.Exists) {
						lastWriteTime = fInfo.LastWriteTime;
						fileSize = proxyFile.FileSize = fInfo.Length;
					}
				} catch {
				}
				proxyFile.LastWriteTime = lastWriteTime;
				proxyFile.FileSize = fileSize;

				SourceFile pf = (SourceFile)parsedFileElem;
				if (pf.Document == null)
					pf.SetDocument(document);
				pf.LastWriteTime = lastWriteTime;
				pf.FileSize = fileSize;
				if (!string.IsNullOrEmpty(proxyFile.SharedProjectName) && string.IsNullOrEmpty(pf.SharedProjectName))
					pf.SharedProjectName = (proxyFile.SharedProjectName);

				// Synchronize runs after the proxy and the parsed file carry the same time and
				// size.
				proxyFile.Synchronize(pf);

				if (needReplaceObject)
					this.ReplaceObject(proxyFile, pf);

				// The parsed file takes on the proxy's open state.
				if (proxyFile.IsOpened)
					pf.Open();

				// The reload flag is reset before OnAfterPreprocessMacro is raised, so one reload
				// request produces one notification.
				if (proxyFile.NeedReload) {
					proxyFile.NeedReload = false;
					ParserServices.SourceModelService.OnAfterPreprocessMacro(pf.Name, document, pf);
				}
				return pf;
			}

			return null;
		}
		#endregion

		#region ISourceFileManager Members
		/// <summary>
		/// Passing false maps to ParsingMode.Default and true maps to BindComments alone, so
		/// SaveUserFormat is not requested. Both overloads replace the proxy with the parsed file.
		/// </summary>
		ISourceFile ISourceFileManager.GetParsedFile(ISourceFile proxy, bool bindComments) {
			ParsingMode mode = ParsingMode.Default;
			if (bindComments)
				mode = ParsingMode.BindComments;
			return this.GetParsedFile(proxy as IDemandObjectProxy, mode, true) as ISourceFile;
		}

		ISourceFile ISourceFileManager.GetParsedFile(ISourceFile proxy, ParsingMode mode) {
			return this.GetParsedFile(proxy as IDemandObjectProxy, mode, true) as ISourceFile;
		}
		#endregion

		#region ISourceFileManager Members

		#region DiskFiles
		/// <summary>
		/// Returns the already-registered file with the same name instead of adding a second one,
		/// so callers must use the return value. A null or empty name gives null.
		/// </summary>
		public SourceFile AddDiskFile(SourceFile file) {
			if (file == null || file.Name == null || file.Name.Length == 0)
				return null;
			string path = file.Name;
			SourceFile sourceFile = this.FindDiskFile(path);
			if (sourceFile != null)
				return sourceFile;
			this.AddProxy(file);
			return file;
		}

		public SourceFile AddDiskFile(string path) {
			if (path == null || path.Length == 0)
				return null;
			SourceFile sourceFile = this.FindDiskFile(path);
			if (sourceFile != null)
				return sourceFile;
			sourceFile = new SourceFile(path);
			this.AddProxy(sourceFile);
			return sourceFile;
		}

		/// <summary>
		/// Null or empty names are left out, so the result may be shorter than the input. Names
		/// already present come back as their existing file objects.
		/// </summary>
		public SourceFile[] AddDiskFiles(string[] files) {
			if (files == null || files.Length == 0)
				return new SourceFile[0];
			int checkedFilesCount = files.Length;
			List<SourceFile> result = new List<SourceFile>(checkedFilesCount);
			for (int i = 0; i < checkedFilesCount; i++) {
				SourceFile sFile = this.AddDiskFile(files[i]);
				if (sFile != null)
					result.Add(sFile);
			}
			return result.ToArray();
		}

		public void RemoveDiskFile(string path) {
			if (path == null || path.Length == 0)
				return;
			SourceFile file = this.FindDiskFile(path);
			if (file == null)
				return;
			this.RemoveProxy(file);
		}

		/// <summary>
		/// An empty new path is treated as a removal. Otherwise the proxy is renamed and the path
		/// hash is rebuilt so lookups by the new name succeed. A parsed file that is still alive is
		/// renamed too.
		/// </summary>
		public void RenameDiskFile(string oldPath, string newPath) {
			if (newPath == null || newPath.Length == 0) {
				this.RemoveDiskFile(oldPath);
				return;
			}

			if (oldPath == null || oldPath.Length == 0)
				return;
			SourceFile file = this.FindDiskFile(oldPath);
			if (file == null)
				return;
			file.InvalidateProjectSymbols();
			file.SetName(newPath);
			this.RebuildProxiesHash();
			SourceFile parsedFile = this.GetAliveObject(file) as SourceFile;
			if (parsedFile != null)
				parsedFile.SetName(newPath);
		}

		/// <summary>
		/// Looks up the exact path string in the proxy hash while holding a lock on this manager.
		/// </summary>
		public SourceFile FindDiskFile(string path) {
			if (path == null)
				return null;
			if (this.ProxiesCount == 0)
				return null;
			lock (this) {
				return this.ProxiesHash[path] as SourceFile;
			}
		}

		public SourceFile FindDiskFile(SourceFile file) {
			if (this.Proxies == null || this.Proxies.Count == 0)
				return null;
			if (file == null)
				return null;
			return this.FindDiskFile(file.Name);
		}

		public bool ContainsFile(string path) {
			return this.FindDiskFile(path) != null;
		}
		
		/// <summary>
		/// Hidden aliases that forward to the members spelled with "Disk".
		/// </summary>
		[Obsolete("Use AddDiskFile instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile AddDiscFile(string path) {
			return this.AddDiskFile(path);
		}

		[Obsolete("Use AddDiskFiles instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile[] AddDiscFiles(string[] files) {
			return this.AddDiskFiles(files);
		}

		[Obsolete("Use FindDiskFile instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile FindDiscFile(string path) {
			return this.FindDiskFile(path);
		}

		[Obsolete("Use FindDiskFile instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile FindDiscFile(SourceFile file) {
			return this.FindDiskFile(file);
		}

		[Obsolete("Use RemoveDiskFile instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveDiscFile(string path) {
			this.RemoveDiskFile(path);
		}
		
		[Obsolete("Use RenameDiskFile instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameDiscFile(string oldPath, string newPath) {
			this.RenameDiskFile(oldPath, newPath);
		}
		
		[Obsolete("Use DiskFiles instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NodeList DiscFiles {
			get { return this.DiskFiles; }
		}
		#endregion

		public ILanguageService LanguageService {
			get { return this._LanguageService; }
		}

		public NodeList DiskFiles {
			get { return this.GetDiskFiles(); }
		}
		#endregion
	}
}
