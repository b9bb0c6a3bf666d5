/*
 * Declares a parameterless notification delegate with no return value.
 */
namespace DevExpress.CodeRush.Core {

    public delegate void HandleQuickFindUpdated();
}
