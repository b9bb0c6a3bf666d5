using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>  
	/// Represents the arguments to the ParserService.SourceFileRenamed event.  
	/// </summary>  
	public class SourceFileRenamedEventArgs : EventArgs {
		/// <summary>
		/// Carries the file and both paths so handlers can update lookups keyed by the old path.
		/// </summary>
		private SourceFile _SourceFile;
		private string _OldPath;
		private string _NewPath;

		/// <summary>
		/// Initializes a new instance of the SourceFileRenamedEventArgs class with the specified parameters.
		/// </summary>
		/// <param name="sourceFile">A value indicating the source file whose name was changed.</param>
		/// <param name="oldPath">A value indicating the old path of the source file.</param>
		/// <param name="newPath">A value indicating the new path of the source file.</param>
		public SourceFileRenamedEventArgs(SourceFile sourceFile, string oldPath, string newPath) {
			this._SourceFile = sourceFile;
			this._OldPath = oldPath;
			this._NewPath = newPath;
		}

		/// <summary>  
		/// Gets a value indicating the source file whose name was changed.  
		/// </summary>  
		public SourceFile SourceFile { get { return this._SourceFile; } }

		/// <summary>  
		/// Gets a value indicating the old path of the source file.  
		/// </summary>  
		public string OldPath { get { return this._OldPath; } }

		/// <summary>  
		/// Gets a value indicating the new path of the source file.  
		/// </summary>  
		public string NewPath { get { return this._NewPath; } }
	}
}
