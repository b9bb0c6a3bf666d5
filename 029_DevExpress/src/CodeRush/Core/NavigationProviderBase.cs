namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A provider of a navigation (jump to a declaration, a reference, a member...): it shows in the
    /// Navigate menu of the smart tag and CodeRush.Navigation lists it.
    /// </summary>
    public abstract class NavigationProviderBase : ContentProvider
    {
        protected internal override string ExtensionCategory
        {
            get { return NavigationServices.ExtensionName; }
        }
    }
}
