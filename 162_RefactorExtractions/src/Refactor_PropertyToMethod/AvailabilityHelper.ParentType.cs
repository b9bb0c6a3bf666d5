using DevExpress.CodeRush.StructuralParser;

namespace Refactor_PropertyToMethod
{
    public partial class AvailabilityHelper
    {
        /// <summary>
        /// The class, interface, struct or module that holds the element, where a method with the new
        /// getter's or setter's name would clash (its caller is FindMethod).
        /// </summary>
        static IElement GetParentClassInterfaceStructOrModule(IElement active)
        {
            if (active == null)
                return null;
            return active.GetParent(LanguageElementType.Class, LanguageElementType.Interface, LanguageElementType.Struct, LanguageElementType.Module);
        }
    }
}
