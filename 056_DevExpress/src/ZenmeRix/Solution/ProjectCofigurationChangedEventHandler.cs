/*
 * Delegate that takes a ProjectConfigurationChangedEventArgs and, unlike the usual .NET handler
 * shape, no sender.
 */
using DevExpress.CodeRush.Common.EventsArgs;

namespace DevExpress.ZenmeRix.Solution
{
    public delegate void ProjectCofigurationChangedEventHandler(ProjectConfigurationChangedEventArgs ea);
}
