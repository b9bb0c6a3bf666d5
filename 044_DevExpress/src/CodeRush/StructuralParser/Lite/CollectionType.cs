namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The kind of a collection in the lite elements' binary cache: written before the items, so
	/// that reading creates the same collection class (LiteCollectionRegistry).
	/// </summary>
	public enum CollectionType : byte
	{
		Default,
		ElementCollection,
		TextRangeCollection,
		LiteElementCollection,
		LiteAttributeElementCollection,
		LiteCaseClauseCollection,
		LiteCaseStatementCollection,
		LiteExpressionCollection,
		LiteHtmlAttributeCollection,
		LiteJoinExpressionCollection,
		LiteMemberElementCollection,
		LiteNamespaceElementCollection,
		LiteParameterElementCollection,
		LiteProjectElementCollection,
		LiteQueryIdentCollection,
		LiteSourceFileCollection,
		LiteTypeElementCollection,
		LiteTypeParameterCollection,
		LiteTypeParameterConstraintCollection,
		LiteTypeReferenceExpressionCollection,
		LiteVariableDeclarationStatementCollection,
		LiteXmlAttributeDeclarationCollection,
		LiteXmlContentParticleCollection,
		LiteCssSelectorCollection,
		LiteCssExpressionCollection,
		LiteCssPropertyDeclarationCollection,
		LiteCssElementCollection,
		LiteCssTermCollection
	}
}
