/*
 * Lists the refactoring providers offered as smart-tag commands. The default constructor leaves
 * the array null, and ClearValues is virtual so derived types can reset their own state too.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class SmartTagShowingEventArgs : EventArgs
	{
		RefactoringProviderBase[] _SmartTagCommands;

		public SmartTagShowingEventArgs()
			: base()
		{ ClearValues(); }

		public SmartTagShowingEventArgs(RefactoringProviderBase[] commands)
			: base()
		{ SetValues(commands); }

		protected internal virtual void ClearValues()
		{ _SmartTagCommands = null; }

		protected internal void SetValues(RefactoringProviderBase[] commands)
		{ _SmartTagCommands = commands; }

		public RefactoringProviderBase[] Commands
		{ get { return _SmartTagCommands; } }
	}
}
