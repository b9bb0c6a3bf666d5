/*
 * Declares an obsolete, editor-hidden delegate taking a sender and RefactoringEventArgs; its
 * Obsolete message points callers to ApplyRefactoringEventHandler instead.
 */
using System;
using System.CodeDom;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Text;
using DevExpress.Refactor.Core.Internal;

namespace DevExpress.Refactor.Core {
	[Obsolete("Use DevExpress.Refactor.Core.ApplyRefactoringEventHandler")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public delegate void ExecuteRefactoringEventHandler(object sender, RefactoringEventArgs ea);
}
