/*
 * Holds two argument types. One names a changed file by its path. The other reports that a file
 * range's replacement state moved from an old value to a new one. Both store their constructor
 * values unchanged behind read-only properties.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public class FileChangedEventArgs : EventArgs {
		private string _FilePath;

		public FileChangedEventArgs(string filePath) {
			_FilePath = filePath;
		}
		public string FilePath {
			get { return _FilePath; }
		}
	}
	public class ReplacementStateChangedEventArgs : EventArgs {
		private DevExpress.CodeRush.StructuralParser.FileSourceRange _Range;
		private ReplacementState _OldState, _NewState;
		public ReplacementStateChangedEventArgs(DevExpress.CodeRush.StructuralParser.FileSourceRange range, ReplacementState oldState, ReplacementState newState) {
			_Range = range;
			_OldState = oldState;
			_NewState = newState;
		}
		public ReplacementState OldState {
			get { return _OldState; }
		}
		public ReplacementState NewState {
			get { return _NewState; }
		}
		public DevExpress.CodeRush.StructuralParser.FileSourceRange Range {
			get { return _Range; }
		}
	}
}
