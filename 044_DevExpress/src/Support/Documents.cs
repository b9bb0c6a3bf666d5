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
		/// <summary>
		/// Called before the text in the range is parsed again: forgets what the last parse found there.
		/// </summary>
		public abstract void InvalidateRange(SourceRange range);
		/// <summary>
		/// Called once the text in the range has been parsed again, with the parse's result.
		/// </summary>
		public abstract void RangedParseComplete(SourceRange range, LanguageElement result);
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
		/// Drops the string literals inside the range: the ranged parse adds those of the new text.
		/// </summary>
		public override void InvalidateRange(SourceRange range) {
			TextStringCollection strings = TextStrings;
			if (strings == null)
				return;
			for (int i = strings.Count - 1; i >= 0; i--) {
				LanguageElement literal = strings[i] as LanguageElement;
				if (literal != null && range.Contains(literal.Range))
					strings.RemoveAt(i);
			}
		}
		/// <summary>
		/// The ranged parse appended the range's literals at the end; puts them back in text order.
		/// </summary>
		public override void RangedParseComplete(SourceRange range, LanguageElement result) {
			TextStringCollection strings = TextStrings;
			if (strings != null && strings.Count > 1)
				strings.Sort(new TextOrderComparer());
		}
		class TextOrderComparer : System.Collections.IComparer {
			public int Compare(object x, object y) {
				return ((LanguageElement)x).Range.Start.CompareTo(((LanguageElement)y).Range.Start);
			}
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
