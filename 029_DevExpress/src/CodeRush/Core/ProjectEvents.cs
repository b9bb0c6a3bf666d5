/*
 * Project callbacks: one for a configuration change and one for general project events, each
 * taking its own args.
 */
using DevExpress.CodeRush.Common.EventsArgs;
namespace DevExpress.CodeRush.Core {
  public delegate void ProjectConfigurationChangedEventHandler(ProjectConfigurationChangedEventArgs ea);
  public delegate void ProjectEventHandler(ProjectEventArgs ea);
}
