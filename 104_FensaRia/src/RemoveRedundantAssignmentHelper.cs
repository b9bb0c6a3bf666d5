/*
 * Decides whether a field initializer can be dropped. It answers true only for a non-const field
 * whose initializer is a primitive literal that the language service reports as the default value
 * of the field's resolved type, such as an int field set to 0.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    class RemoveRedundantAssignmentHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IFieldElement field = element as IFieldElement;
            if (field == null)
                return false;

            IExpression expression = field.Expression;
            if (!(expression is IPrimitiveExpression))
                return false;

            if (!field.IsField)
                return false;

            if (field.IsConst)
                return false;

            ITypeReferenceExpression typeReference = field.Type;
            if (typeReference == null)
                return false;

            // The declared type reference is reduced with GetElementType before resolving, and a
            // result that is not a type element withholds the action.
            typeReference = typeReference.GetElementType();
            ITypeElement type = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

            if (type == null)
                return false;

            return ParserServices.LanguageService.IsDefaultPrimitiveValue(type, expression);
        }
    }
}
