/*
 * Delegate for an active-configuration change; it receives only the name.
 */
namespace DevExpress.ZenmeRix.Solution
{
    public delegate void ActiveConfigurationChangedEventHandler(string name);
}
