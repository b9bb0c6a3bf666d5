/*
 * Replaces empty string literals with the expression string.Empty. Supports decides which literals
 * qualify: primitive string literals of length zero that have no attribute, const or query order
 * segment ancestor and whose direct parent is not a case label. Execute then builds and returns
 * the replacement, a qualified reference to Empty whose qualifier is the type reference string.
 */
using DevExpress.CodeRush.StructuralParser;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{

    class PrimitiveEmptyStringToStringEmpty : CodeCleanupRuleBase
    {
        /// <summary>
        /// Checks every ancestor up to the root rather than just the direct parent, so a literal
        /// nested anywhere inside an attribute or a const declaration still counts.
        /// </summary>
        bool HasParent(LanguageElement element, LanguageElementType type)
        {
            LanguageElement parent = element.Parent;
            while (parent != null)
            {
                if (parent.ElementType == type)
                    return true;
                parent = parent.Parent;
            }
            return false;
        }

        #region Overrides
        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get { return StructuralParser.SourceTreeEnumerationMode.Postorder; }
        }

        /// <summary>
        /// The element passed in is ignored; a new node is built on each call, so replacements
        /// never share a node.
        /// </summary>
        public override LanguageElement Execute(LanguageElement element)
        {
            QualifiedElementReference replacement = new QualifiedElementReference("Empty");
            replacement.Qualifier = new TypeReferenceExpression("string");
            return replacement;
        }

        public override bool Supports(LanguageElement element)
        {
            if (element.ElementType != LanguageElementType.PrimitiveExpression)
                return false;

            PrimitiveExpression primitiveExpression = element as PrimitiveExpression;
            if (primitiveExpression == null)
                return false;

            if (!primitiveExpression.IsStringLiteral)
                return false;

            // A null value or any non-empty text, such as "a" with a length of 1, is left as it
            // is.
            string value = primitiveExpression.PrimitiveValue as string;
            if (value == null || value.Length != 0)
                return false;
            
            // Attribute arguments, const initializers, case labels and query order clauses need compile-time
            // constants, and string.Empty is not one, so literals in these places stay as they
            // are.
            if (HasParent(primitiveExpression, LanguageElementType.Attribute) || HasParent(primitiveExpression, LanguageElementType.Const) || HasParent(primitiveExpression, LanguageElementType.QueryOrderSegment))
                return false;
            // Unlike the other three contexts, a case label is checked only on the direct parent.
            if (primitiveExpression.Parent != null && primitiveExpression.Parent.ElementType == LanguageElementType.Case)
                return false;

            return true;
        }

        public override string Name
        {
            get { return "Convert \"\" to string.Empty"; }
        }
        #endregion
    }
}
