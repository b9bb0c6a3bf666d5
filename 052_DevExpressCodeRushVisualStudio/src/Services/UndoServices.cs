using DevExpress.CodeAnalysis.Undo;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using System.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services {
	/// <summary>Records a step in the undo history of the active editor's buffer, so that undoing there undoes it.</summary>
	[Export(typeof(IUndoServices))]
	[Shared]
	class UndoServices : IUndoServices {
		[Import]
		public IActiveContextServices ActiveContext { get; set; }

		public void AddUndo(IUndoUnit unit) {
			ITextBuffer buffer = ActiveContext?.GetActiveTextView()?.TextBuffer;
			if (unit == null || buffer == null || !buffer.AddUndo(unit))
				Log.SendWarning("The undo step was not recorded: no active editor took it.");
		}
	}
}
