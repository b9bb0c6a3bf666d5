namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	/// <summary>What a part of the signature's picture shows: a parameter or argument (which may move), a comma, or the space between them.</summary>
	public enum SignatureImagePartType {
		Parameter,
		Comma,
		Space
	}
}
