/*
 * Offers removal of a constructor initializer only when it chains to the base class with no
 * arguments, as in "public Foo() : base()"; a this(...) call or a base call with arguments gets
 * false.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantBaseConstructorCallHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IConstructorInitializerElement constructorInitializer = element as IConstructorInitializerElement;
            if (constructorInitializer == null)
                return false;
            if (constructorInitializer.Target != InitializerTarget.Base)
                return false;

            return (constructorInitializer.Arguments.Count == 0);
        }
    }
}
