/*
 * Adds a Cancel flag to the undo arguments for a redo about to run. Both ClearValues and SetValues
 * clear Cancel after the base reset, so a reused instance does not keep an earlier cancel.
 */
namespace DevExpress.CodeRush.Core
{
	public sealed class RedoExecutingEventArgs : UndoEventArgs
	{
		bool _Cancel;

		// for internal use only
		internal RedoExecutingEventArgs()
			: base()
		{ }

		// for internal use only
		internal RedoExecutingEventArgs(string description)
			: base(description)
		{ }


		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Cancel = false;
		}

		protected internal override void SetValues(string description)
		{
			base.SetValues(description);
			_Cancel = false;
		}

		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
