/*
 * Carries one edit point to event handlers. The parameterless constructor leaves it null, and the
 * internal setters let the sender refill or reset an instance.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class EditPointEventArgs : EventArgs
	{
		private EditPoint _EditPoint;
		public EditPointEventArgs()
		{
			ClearValues();
		}
		public EditPointEventArgs(EditPoint point)
		{
			SetValues(point);
		}
		internal void ClearValues()
		{
			_EditPoint = null;
		}
		internal void SetValues(EditPoint point)
		{
			_EditPoint = point;
		}

		public EditPoint EditPoint { get { return _EditPoint; } }
	}
}
