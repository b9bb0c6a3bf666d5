namespace DevExpress.CodeRush.Core  {
	/// <summary>
	/// UserDefined covers any storage that is neither INI nor XML.
	/// </summary>
	public enum StorageObjectType {
		INI,
		XML,
		UserDefined
	}// enum StorageObjectType
}// namespace DevExpress.CodeRush.Core
