/*
 * Relays the IDE's solution events (open, close, rename, close query, and project add, remove and
 * rename) as CodeRush events. A flag records whether a solution is open: Opened sets it and fires
 * SolutionOpened then SolutionOpenedEventFired, and AfterClosing clears it after its own event.
 * Because Opened returns early while the flag is set, FireSolutionOpened can raise the open events
 * by hand without doubling them when the IDE's own Opened arrives.
 */
using System.Windows.Forms;
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class SolutionEventSink : VSEventSink {
				SolutionEvents m_SolutionEvents;
				/// <summary>
				/// True from the first open notification until AfterClosing; it also gates the
				/// project added event.
				/// </summary>
				bool _IsSolutionOpened;
				protected override string Name { get { return "Solution"; } }
				protected override void Start() {
					m_SolutionEvents = CodeRush.ApplicationObject.Events.SolutionEvents;
					m_SolutionEvents.AfterClosing += ehAfterClosing;
					m_SolutionEvents.BeforeClosing += ehBeforeClosing;
					m_SolutionEvents.Opened += ehOpened;
					m_SolutionEvents.ProjectAdded += ehProjectAdded;
					m_SolutionEvents.ProjectRemoved += ehProjectRemoved;
					m_SolutionEvents.ProjectRenamed += ehProjectRenamed;
					m_SolutionEvents.QueryCloseSolution += ehQueryCloseSolution;
					m_SolutionEvents.Renamed += ehRenamed;
				}
				protected override void Stop() {
					if (m_SolutionEvents == null)
						return;
					m_SolutionEvents.AfterClosing -= ehAfterClosing;
					m_SolutionEvents.BeforeClosing -= ehBeforeClosing;
					m_SolutionEvents.Opened -= ehOpened;
					m_SolutionEvents.ProjectAdded -= ehProjectAdded;
					m_SolutionEvents.ProjectRemoved -= ehProjectRemoved;
					m_SolutionEvents.ProjectRenamed -= ehProjectRenamed;
					m_SolutionEvents.QueryCloseSolution -= ehQueryCloseSolution;
					m_SolutionEvents.Renamed -= ehRenamed;
					m_SolutionEvents = null;
				}
				void ehAfterClosing() {
					FireHandler(EventKey.SolutionAfterClosing, null);
					// Cleared only after listeners ran, so the next Opened or FireSolutionOpened
					// call is relayed again.
					_IsSolutionOpened = false;
				}
				void ehBeforeClosing() {
					FireHandler(EventKey.SolutionBeforeClosing, null);
				}
				internal void FireSolutionOpened() {
					ehOpened();
				}
				void ehOpened() {
					if (_IsSolutionOpened)
						return;
					_IsSolutionOpened = true;
					FireHandler(EventKey.SolutionOpened, null);
					FireHandler(EventKey.SolutionOpenedEventFired, null);
				}
				void ehProjectAdded(EnvDTE.Project project) {
					// Project additions before the solution is marked open are not relayed, while
					// removals and renames below are relayed regardless.
					if (_IsSolutionOpened)
						FireHandler(EventKey.SolutionProjectAdded, project);
				}
				void ehProjectRemoved(EnvDTE.Project project) {
					FireHandler(EventKey.SolutionProjectRemoved, project);
				}
				void ehProjectRenamed(EnvDTE.Project project, string oldName) {
					FireHandler(EventKey.SolutionProjectRenamed, project, oldName);
				}
				void ehQueryCloseSolution(ref bool cancel) {
					FireHandler(EventKey.SolutionQueryClose, cancel);
				}
				void ehRenamed(string oldName) {
					FireHandler(EventKey.SolutionRenamed, oldName);
				}
			}
		}
	}
}
