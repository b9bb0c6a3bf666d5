/*
 * Records that a project reference was added, so that undoing removes it and the reverse unit adds
 * it back by name. The reference is held only weakly, with its name copied at construction so that
 * Description and ReverseUnit still work if the reference object has been collected.
 */
using System;
using DevExpress.CodeRush.Core;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Code_References {
	public class AddedReferenceUndoUnit : UndoUnit {
		private WeakReference _Reference;
		private string _ReferenceName;

		public AddedReferenceUndoUnit(Reference reference) {
			_Reference = new WeakReference(reference);
			_ReferenceName = reference.Name;
		}

		private Reference GetReference() {
			return _Reference.Target as Reference;
		}

		protected override void Execute() {
			Reference reference = GetReference();
			// If the reference has been collected, nothing is removed.
			if (reference == null)
				return;
			reference.Remove();
		}

		protected override UndoUnit ReverseUnit() {
			return new RemovedReferenceUndoUnit(_ReferenceName);
		}

		protected override string Description {
			get { return string.Format("Added {0} reference", _ReferenceName); }
		}
	}
}
