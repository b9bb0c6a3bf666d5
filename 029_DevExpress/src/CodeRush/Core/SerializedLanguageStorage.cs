/*
 * Stores each language's item as one serialized file, named in the constructor, inside the
 * DecoupledStorage for that language. Loading deserializes that file, optionally through a
 * subclass binder, and falls back to NewItem when nothing comes back. Storing serializes the
 * cached item to the same file name.
 */
using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Core {
	public abstract class SerializedLanguageStorage : LanguageStorageBase {
		#region Private Members
		private string _FileName;
		#endregion
		#region Abstract methods
		protected abstract object NewItem();
		#endregion
		protected SerializedLanguageStorage(string category, string pageName, string fileName) : base(category, pageName) {
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "fileName");
			_FileName = fileName;
		}
		/// <summary>
		/// Returns null by default; subclasses may override it to supply the binder that
		/// LoadSerialized uses when deserializing.
		/// </summary>
		protected virtual SerializationBinder GetBinder() {
			return null;
		}
		protected override object LoadItem(DecoupledStorage storage) {
			object result = storage.LoadSerialized(_FileName, GetBinder());
			if (result == null)
				result = NewItem();
			return result;
		}
		protected override void StoreItem(DecoupledStorage storage, object item) {
			storage.SaveSerialized(item, _FileName);
		}
		#region Protected Properties
		protected string FileName {
			get { return _FileName; }
		}
		#endregion
	}
}
