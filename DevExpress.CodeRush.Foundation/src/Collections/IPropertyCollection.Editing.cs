namespace DevExpress.CodeRush.Platform.Collections {
	public partial interface IPropertyCollection {
		/// <summary>Adds a value under a key that the bag doesn't hold yet.</summary>
		void AddProperty(object key, object property);
		/// <summary>Takes the value under a key out of the bag; false when it held none.</summary>
		bool RemoveProperty(object key);
	}
}
