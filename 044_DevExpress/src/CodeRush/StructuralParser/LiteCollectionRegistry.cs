/*
 * Maps a CollectionType value to a new, empty collection of the matching class, so code that knows
 * only the type tag can get the right instance. The class holds no state. Its single static
 * factory is a switch with one case per supported tag, and each case passes the requested capacity
 * on to that collection's constructor.
 */
namespace DevExpress.CodeRush.StructuralParser {

    class LiteCollectionRegistry {

        /// <summary>
        /// Each call returns a fresh instance, so no two calls share a collection. The capacity is
        /// passed unchanged to the constructor. For example,
        /// CreateInstance(CollectionType.LiteExpressionCollection, 8) yields a new
        /// LiteExpressionCollection constructed with 8.
        /// </summary>
        public static ISerializableCollection CreateInstance(CollectionType collectionType, int capacity) {
            switch (collectionType) {
                case CollectionType.ElementCollection: return new IElementCollection(capacity);
                case CollectionType.LiteAttributeElementCollection: return new LiteAttributeElementCollection(capacity);
                case CollectionType.LiteCaseClauseCollection: return new LiteCaseClauseCollection(capacity);
                case CollectionType.LiteCaseStatementCollection: return new LiteCaseStatementCollection(capacity);
                case CollectionType.LiteExpressionCollection: return new LiteExpressionCollection(capacity);
                case CollectionType.LiteHtmlAttributeCollection: return new LiteHtmlAttributeCollection(capacity);
                case CollectionType.LiteJoinExpressionCollection: return new LiteJoinExpressionCollection(capacity);
                case CollectionType.LiteMemberElementCollection: return new LiteMemberElementCollection(capacity);
                case CollectionType.LiteNamespaceElementCollection: return new LiteNamespaceElementCollection(capacity);
                case CollectionType.LiteParameterElementCollection: return new LiteParameterElementCollection(capacity);
                case CollectionType.LiteProjectElementCollection: return new LiteProjectElementCollection(capacity);
                case CollectionType.LiteQueryIdentCollection: return new LiteQueryIdentCollection(capacity);
                case CollectionType.LiteSourceFileCollection: return new LiteSourceFileCollection(capacity);
                case CollectionType.LiteTypeElementCollection: return new LiteTypeElementCollection(capacity);
                case CollectionType.LiteTypeParameterCollection: return new LiteTypeParameterCollection(capacity);
                case CollectionType.LiteTypeParameterConstraintCollection: return new LiteTypeParameterConstraintCollection(capacity);
                case CollectionType.LiteTypeReferenceExpressionCollection: return new LiteTypeReferenceExpressionCollection(capacity);
                case CollectionType.LiteVariableDeclarationStatementCollection: return new LiteVariableDeclarationStatementCollection(capacity);
                case CollectionType.LiteXmlAttributeDeclarationCollection: return new LiteXmlAttributeDeclarationCollection(capacity);
                case CollectionType.LiteXmlContentParticleCollection: return new LiteXmlContentParticleCollection(capacity);
                case CollectionType.TextRangeCollection: return new TextRangeCollection(capacity);
                // This is the only case that ignores capacity: LiteElementCollection is built with
                // its parameterless constructor, so any value passed for this tag has no effect.
                case CollectionType.LiteElementCollection: return new LiteElementCollection();
                case CollectionType.LiteCssSelectorCollection: return new LiteCssSelectorCollection(capacity);
                case CollectionType.LiteCssExpressionCollection: return new LiteCssExpressionCollection(capacity);
                case CollectionType.LiteCssPropertyDeclarationCollection: return new LiteCssPropertyDeclarationCollection(capacity);
                case CollectionType.LiteCssElementCollection: return new LiteCssElementCollection(capacity);
                case CollectionType.LiteCssTermCollection: return new LiteCssTermCollection(capacity);
            }
            // Reached for any CollectionType value without a case above, so callers get a null
            // result rather than an exception and must check for it.
            return null;
        }
    }
}
