/*
 * Abstract base that holds an undo or redo description, which ClearValues sets to the empty
 * string. Both reset methods are virtual, so derived types can extend them as the redo-executing
 * arguments do.
 */
using System;
using System.ComponentModel;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
	public abstract class UndoEventArgs : EventArgs
	{
		string _Description;

		internal UndoEventArgs()
			: base()
		{ ClearValues(); }

		internal UndoEventArgs(string description)
			: base()
		{ SetValues(description); }


		protected internal virtual void ClearValues()
		{
			_Description = string.Empty;
		}

		protected internal virtual void SetValues(string description)
		{
			_Description = description;
		}

		public string Description
		{ get { return _Description; } }
	}
}
