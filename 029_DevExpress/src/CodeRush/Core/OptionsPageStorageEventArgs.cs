/*
 * Adds the page's DecoupledStorage to the page arguments, looked up through CodeRush.Options at
 * construction. UpdateStorage forwards to that storage and does nothing when the lookup returned
 * null.
 */
namespace DevExpress.CodeRush.Core
{
	public class OptionsPageStorageEventArgs : OptionsPageEventArgs
	{
		DecoupledStorage _Storage;

		internal OptionsPageStorageEventArgs(OptionsPage page)
			: base(page)
		{
			_Storage = CodeRush.Options.GetStorage(page);
		}

		internal void UpdateStorage()
		{
			if (_Storage != null)
				_Storage.UpdateStorage();
		}

		public DecoupledStorage Storage
		{ get { return _Storage; } }
	}
}
