/*
 * Holds the Project an event refers to. ClearValues and SetValues let code in this assembly reset
 * an existing instance to null or refill it.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ProjectEventArgs : EventArgs
	{
		Project _Project;

		internal ProjectEventArgs()
		{ ClearValues(); }

		internal ProjectEventArgs(Project project)
		{ SetValues(project); }

		protected internal void ClearValues()
		{ _Project = null; }

		protected internal void SetValues(Project project)
		{ _Project = project; }

		public Project Project
		{ get { return _Project; } }
	}
}
