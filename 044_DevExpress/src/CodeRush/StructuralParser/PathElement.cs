using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element that stands for a file on disk: a solution, a project, a source file or an assembly reference.</summary>
	[Serializable]
	public abstract class PathElement : LanguageElement
	{
		string _FilePath = string.Empty;

		public virtual string FilePath { get { return _FilePath; } }

		/// <summary>Sets the path; an element without a name takes the file's name.</summary>
		public virtual void SetFilePath(string filePath)
		{
			_FilePath = filePath ?? string.Empty;
			if (string.IsNullOrEmpty(InternalName) && _FilePath.Length > 0)
				InternalName = Path.GetFileName(_FilePath);
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			PathElement element = source as PathElement;
			if (element != null)
				_FilePath = element._FilePath;
		}
	}
}
