/*
 * Holds the refactoring provider being activated. The parameterless constructor leaves it null,
 * and the public SetValues lets any caller replace it on an existing instance.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class RefactoringActivationEventArgs : EventArgs
	{
		RefactoringProviderBase _Refactoring;

		public RefactoringActivationEventArgs()
			: base()
		{ ClearValues(); }

		public RefactoringActivationEventArgs(RefactoringProviderBase refactoring)
			: base()
		{ SetValues(refactoring); }

		private void ClearValues()
		{
			_Refactoring = null;
		}

		public void SetValues(RefactoringProviderBase refactoring)
		{
			_Refactoring = refactoring;
		}

		public RefactoringProviderBase Refactoring
		{ get { return _Refactoring; } }

	}
}
