using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// One change in the structure of a file: what kind of change, the element it was found on
	/// and, where the element was replaced, the element now in its place.
	/// </summary>
	public partial class StructureChangedEventArgs : EventArgs {
		readonly SourceFile _File;
		readonly CodeDifferenceType _Difference;
		readonly LanguageElement _ModifiedElement;
		readonly LanguageElement _NewElement;

		public StructureChangedEventArgs(SourceFile file, CodeDifferenceType difference, LanguageElement modifiedElement, LanguageElement newElement) {
			_File = file;
			_Difference = difference;
			_ModifiedElement = modifiedElement;
			_NewElement = newElement;
		}
		public static StructureChangedEventArgs FromCodeDifference(SourceFile file, CodeDifference difference) {
			if (difference == null)
				throw new ArgumentNullException("difference");
			return new StructureChangedEventArgs(file, difference.Difference, difference.Element as LanguageElement, difference.NewElement as LanguageElement);
		}
		public SourceFile File { get { return _File; } }
		/// <summary>The full path of the changed file; null without a file.</summary>
		public string Path { get { return _File == null ? null : _File.FilePath; } }
		public CodeDifferenceType Difference { get { return _Difference; } }
		public LanguageElement ModifiedElement { get { return _ModifiedElement; } }
		public LanguageElement NewElement { get { return _NewElement; } }
	}
}
