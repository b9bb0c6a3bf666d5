/*
 * Relays configuration changes from the solution object held by Manager, rather than from the
 * IDE's automation events, as CodeRush events. An active configuration change arrives as a bare
 * name and is wrapped in args before going through OnSolutionConfigurationChanged, which is
 * internal and so callable from elsewhere in the assembly. Project configuration changes pass
 * their args straight through. Start subscribes both handlers and Stop removes them.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		/// <summary>
		/// Raised when the solution's active configuration changes, with the new configuration's name.
		/// </summary>
		internal static void OnSolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea) {
			FireHandler(CodeRushEventKey.SolutionConfigurationChanged, ea);
		}
		partial class VSEventManager {
			class VSCoreSolutionEventSink : VSEventSink {
				protected override void Start() {
					Manager.Solution.ActiveConfigurationChanged += ehActiveConfigurationChanged;
					Manager.Solution.ProjectConfigurationChanged += ehProjectConfigurationChanged;
				}
				protected override void Stop() {
					Manager.Solution.ActiveConfigurationChanged -= ehActiveConfigurationChanged;
					Manager.Solution.ProjectConfigurationChanged -= ehProjectConfigurationChanged;
				}
				protected override string Name { get { return "VSCore Solution"; } }
				void ehActiveConfigurationChanged(string name) {
					// Wrapping the name here means listeners get the same args type whether the
					// change came from this handler or from a direct call to
					// OnSolutionConfigurationChanged.
					OnSolutionConfigurationChanged(new SolutionConfigurationChangedEventArgs(name));
				}
                void ehProjectConfigurationChanged(DevExpress.CodeRush.Common.EventsArgs.ProjectConfigurationChangedEventArgs ea)
                {
                    FireHandler(CodeRushEventKey.ProjectConfigurationChanged, ea);
                }
            }
		}
	}
}
