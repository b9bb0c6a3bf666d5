using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>  
	/// Represents arguments of the ParserService.SourceFileRemoved event.  
	/// </summary>  
	public class SourceFileRemovedEventArgs : EventArgs {
		/// <summary>
		/// The file as it was when removed from the cache.
		/// </summary>
		private SourceFile _SourceFile;

		/// <summary>
		/// Initializes a new instance of the SourceFileRemovedEventArgs class with the specified parameters.
		/// </summary>
		/// <param name="sourceFile">A value indicating the file removed from the cache.</param>
		public SourceFileRemovedEventArgs(SourceFile sourceFile) {
			this._SourceFile = sourceFile;
		}

		/// <summary>  
		///  Gets a value indicating the file removed from the cache
		/// </summary>  
		public SourceFile SourceFile { get { return this._SourceFile; } }
	}
}
