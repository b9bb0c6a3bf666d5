/*
 * Keeps the use-IsNullOrEmpty action unavailable: IsAvailable returns false for every scope result
 * and element.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class UseIsNullOrEmptyHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            return false;
        }
    }
}
