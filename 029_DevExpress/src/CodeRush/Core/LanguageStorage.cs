using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Base class for CodeRush storage whose items implement IStorable.
	/// </summary>
	public abstract class LanguageStorage : LanguageStorageBase {
		/// <summary>
		/// Creates a storage object
		/// </summary>
		/// <param name="category">The category with which the storage will be associated.</param>
		/// <param name="pageName">The name of the options page.</param>
		protected LanguageStorage(string category, string pageName)
			: base(category, pageName) {
		}
		/// <summary>
		/// Creates a storage object with a non-default <see cref="DecoupledStorage"/> backend.
		/// </summary>
		/// <param name="category">The category with which the storage will be associated.</param>
		/// <param name="pageName">The name of the options page.</param>
		/// <param name="storage">Storage object where the options data goes.</param>
		protected LanguageStorage(string category, string pageName, DecoupledStorage storage)
			: base(category, pageName, storage) {
		}
		/// <summary>
		/// Construct and return a single item to be saved by CodeRush.
		/// </summary>
		protected abstract object NewItem();
		/// <summary>
		/// Handles reading back your data when required by CodeRush.
		/// </summary>
		/// <param name="storage">Provides a place for your storage class to load its data.</param>
		/// <returns>An object created by NewItem.</returns>
		/// <remarks>
		/// <para>Overrides the default LoadItem method and allocates every stored option object using NewItem method.</para>
		/// <para>The created object must implement the IStorable interface; its Load function is called to let the object load its data.</para>
		/// </remarks>
		protected sealed override object LoadItem(DecoupledStorage storage) {
			// A new item is built for every stored entry, so each load fills a fresh object.
			object item = NewItem();
			// A null item or one that does not implement IStorable is rejected here with
			// InvalidOperationException. StoreItem casts to IStorable without a check, so it
			// expects items produced by this method.
			if(item == null)
				throw new InvalidOperationException("NewItem cannot return null.");
			IStorable storableItem = item as IStorable;
			if (storableItem == null)
				throw new InvalidOperationException(string.Format("LanguageStorage items must implement {0}.", typeof(IStorable).FullName));
			// The item loads its own data from the storage before it is returned.
			storableItem.Load(storage);
			return item;
		}
		/// <summary>
		/// Handles saving your data when required by CodeRush.
		/// </summary>
		/// <param name="storage">Provides a place for your storage class to save its data.</param>
		/// <param name="item">The item that was originally produced by NewItem.</param>
		/// <remarks>The item's IStorable.Save function is called to let the object save its data.</remarks>
		protected sealed override void StoreItem(DecoupledStorage storage, object item) {
			((IStorable)item).Save(storage);
		}
	}
}
