using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The root of the tree parsed from one source file; its nodes are the file's top-level elements.</summary>
	[Serializable]
	public partial class SourceFile : VisualStudioDocument, ISourceFile
	{
		IProjectElement _Project;
		[NonSerialized]
		Dictionary<string, object> _Data;

		public SourceFile()
		{
		}
		public SourceFile(string filePath)
		{
			// A file is named by its full path, the key its project's file manager finds it by.
			InternalName = filePath ?? string.Empty;
			SetFilePath(filePath);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SourceFile; } }

		/// <summary>The project the file was added to, else the project among its ancestors.</summary>
		public override IProjectElement Project { get { return _Project ?? base.Project; } }
		public void SetProject(IProjectElement project)
		{
			_Project = project;
		}

		public bool IsHtmlFile()
		{
			return SourceModelUtils.IsHtmlFile(this);
		}
		public bool IsRazorFile()
		{
			return SourceModelUtils.IsRazorFile(this);
		}

		/// <summary>
		/// Data that services keep with the file under a key of their own (cached results and the
		/// like); it lives as long as this file node. A key set to null still counts as present.
		/// </summary>
		public bool HasData(string key)
		{
			lock (this)
				return _Data != null && _Data.ContainsKey(key);
		}
		public T GetData<T>(string key)
		{
			object value;
			lock (this)
				if (_Data == null || !_Data.TryGetValue(key, out value))
					return default(T);
			return value is T ? (T)value : default(T);
		}
		public void SetData<T>(string key, T value)
		{
			lock (this)
			{
				if (_Data == null)
					_Data = new Dictionary<string, object>();
				_Data[key] = value;
			}
		}

		/// <summary>Every XML doc comment of the file, wherever it stands in the tree, in tree order.</summary>
		public CommentCollection AllXmlDocComments
		{
			get
			{
				CommentCollection result = new CommentCollection();
				foreach (LanguageElement element in this)
					if (element is XmlDocComment)
						result.Add(element);
				return result;
			}
		}
		/// <summary>
		/// Ties the elements the file keeps beside its tree (the roots of its regions and compiler
		/// directives, and its string literals) to the history its tree follows, else to a new
		/// branch of the document's history, so that their ranges move with later edits too.
		/// </summary>
		public void BindAdditionalElementsToCode(IDocument document)
		{
			DocumentHistorySlice history = HistorySlice;
			if (history == null && document != null && document.History != null)
				history = document.History.Branch();
			if (history == null)
				return;
			if (RegionRootNode != null)
				RegionRootNode.SetHistory(history);
			if (CompilerDirectiveRootNode != null)
				CompilerDirectiveRootNode.SetHistory(history);
			if (TextStrings != null)
				foreach (object text in TextStrings)
				{
					LanguageElement element = text as LanguageElement;
					if (element != null)
						element.SetHistory(history);
				}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SourceFile file = source as SourceFile;
			if (file != null)
				_Project = file._Project;
		}
	}
}
