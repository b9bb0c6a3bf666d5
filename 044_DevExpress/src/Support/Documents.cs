using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// A document open in the IDE, as the parser sees it.
	/// </summary>
	public partial interface IDocument {
		string FullName { get; }
		ParserBase Parser { get; }
		bool IsDisposed { get; }
		bool IsDisposing { get; }
		string[] GetChildFilePaths();
		IProjectElement GetProjectElement();
		void ApplyQueuedEdits();
		void MacrosRedefined();
		bool HasChangesInMemory();
	}

	/// <summary>
	/// An element that stands for a document of the IDE: it may be tied to the open document and
	/// is assigned to the project that holds it.
	/// </summary>
	[Serializable]
	public abstract class VisualStudioDocument : PathElement {
		[NonSerialized]
		IDocument _Document;

		public abstract void AssignProject(IProjectElement project);
		public void SetDocument(IDocument document) {
			_Document = document;
		}
		public IDocument Document { get { return _Document; } }
	}

	/// <summary>
	/// The string literals of a file, collected by the parser.
	/// </summary>
	public class TextStringCollection : NodeList {
	}

	public partial class SourceFile {
		public override void AssignProject(IProjectElement project) {
			SetProject(project);
		}

		/// <summary>
		/// The root the file's regions are collected under; null until a parser sets it.
		/// </summary>
		public RegionDirective RegionRootNode { get; set; }
		/// <summary>
		/// The root the file's compiler directives are collected under; null until a parser sets it.
		/// </summary>
		public CompilerDirective CompilerDirectiveRootNode { get; set; }
		public TextStringCollection TextStrings { get; set; }
	}
}
