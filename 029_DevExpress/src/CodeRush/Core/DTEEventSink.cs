using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			/// <summary>
			/// Forwards IDE-wide lifetime events; the argument-free ones pass null as their
			/// payload.
			/// </summary>
			class DTEEventSink : VSEventSink {
				DTEEvents m_DTEEvents;
				protected override string Name { get { return "DTE"; } }

				void ehModeChanged(vsIDEMode lastMode) {
                    FireHandler(EventKey.DTEModeChanged, lastMode);
				}
				void ehOnBeginShutdown() {
					FireHandler(EventKey.DTEBeginShutdown, null);
				}
				void ehOnMacrosRuntimeReset() {
					FireHandler(EventKey.DTEMacrosRuntimeReset, null);
				}
				void ehOnStartupComplete() {
					FireHandler(EventKey.DTEStartupComplete, null);
				}
			}
		}
	}
}
