using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The root of the tree parsed from one source file; its nodes are the file's top-level elements.</summary>
	[Serializable]
	public partial class SourceFile : VisualStudioDocument, ISourceFile
	{
		IProjectElement _Project;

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

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SourceFile file = source as SourceFile;
			if (file != null)
				_Project = file._Project;
		}
	}
}
