/*
 * Carries the Reference an event concerns. The internal ClearValues and SetValues let the assembly
 * reset it to null or replace it on an existing instance.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ReferenceEventArgs : EventArgs
	{
		Reference _Reference;

		internal ReferenceEventArgs()
			: base()
		{ ClearValues(); }

		internal ReferenceEventArgs(Reference reference)
			: base()
		{ SetValues(reference); }

		internal void ClearValues()
		{ _Reference = null; }

		internal void SetValues(Reference reference)
		{ _Reference = reference; }

		public Reference Reference
		{ get { return _Reference; } }
	}
}
