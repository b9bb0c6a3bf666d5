namespace DevExpress.CodeRush.MinimalParser {
	/// <summary>
	/// Kinds of the elements a minimal parser builds for languages that have no full parser. They
	/// are stored in LanguageElement.ElementType by a cast, so their values lie past every
	/// LanguageElementType value and never stand for one of its kinds.
	/// </summary>
	public enum MinimalLanguageElementType {
		ArrowProcedure = 0x10000,
		Block,
		HTMLAttribute,
		HTMLTag,
		XAMLAttribute,
		XAMLTag,
	}
}
