/*
 * Spots a Format call on string that passes exactly one argument, like string.Format(text). Both
 * names are compared lowercased, so String.Format also matches. When the call source is a method
 * reference, that reference's own source is the name that gets checked.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantStringFormatHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodCallExpression call = element as IMethodCallExpression;
            if (call == null)
                return false;

            if (call.Name.ToLower() != "format")
                return false;

            IExpression callSource = call.Source;
            if (callSource is IMethodReferenceExpression)
                callSource = ((IMethodReferenceExpression)callSource).Source;
            if (callSource == null)
                return false;
            if (callSource.Name.ToLower() != "string")
                return false;

            return (call.Arguments.Count == 1);
        }
    }
}
