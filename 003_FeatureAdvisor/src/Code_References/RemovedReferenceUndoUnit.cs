/*
 * Records that a reference was removed; executing it re-adds the reference by name to the active
 * project and keeps the new reference weakly. ReverseUnit can only wrap that reference in an
 * AddedReferenceUndoUnit after Execute has run.
 */
using System;
using DevExpress.CodeRush.Core;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Code_References {
	public class RemovedReferenceUndoUnit : UndoUnit {
		private WeakReference _Reference;
		private string _ReferenceName;

		public RemovedReferenceUndoUnit(string referenceName) {
			_ReferenceName = referenceName;
		}

		private Reference GetReference() {
			// _Reference stays null until Execute runs.
			return _Reference == null ? null : _Reference.Target as Reference;
		}

		protected override void Execute() {
			Project project = CodeRush.Project.Active;
			// With no active project nothing is added and _Reference keeps its previous value.
			if (project == null)
				return;
			Reference reference = project.AddReference(_ReferenceName);
			_Reference = new WeakReference(reference);
		}

		protected override UndoUnit ReverseUnit() {
			Reference reference = GetReference();
			// Returns null when Execute has not stored a reference or the stored one has been
			// collected.
			return reference == null ? null : new AddedReferenceUndoUnit(reference);
		}

		protected override string Description {
			get { return string.Format("Removed {0} reference", _ReferenceName); }
		}
	}
}
