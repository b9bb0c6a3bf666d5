/*
 * Adds a flag for closing the options page after changes are committed.
 */
namespace DevExpress.CodeRush.Core {
	public class CommitChangesEventArgs : OptionsPageStorageEventArgs {
		private bool _CloseAfterCommitChanges = true;
		public CommitChangesEventArgs(OptionsPage page) : base(page) { }
		public bool CloseAfterCommitChanges {
			get { return _CloseAfterCommitChanges; }
			set {
				// Setting true is ignored. The flag starts true, and once any handler sets it
				// false it stays false.
				if(value)
					return;
				_CloseAfterCommitChanges = value;
			}
		}
	}
}
