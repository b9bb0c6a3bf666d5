/*
 * Matches a primitive literal whose text, quotes included, is exactly "\r\n". Any other spelling
 * of the same line break does not match.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class UseEnvironmentNewLineHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IPrimitiveExpression litenralString = element as IPrimitiveExpression;
            if (litenralString == null)
                return false;

            return (litenralString.Name == "\"\\r\\n\"");
        }
    }
}
