/*
 * Hands out one SessionStackHandlersManager, created on the first GetManager call with the
 * imported stack-map service. Later calls return the same instance.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(ISessionStackHandlersManagerProvider))]
    internal class SessionStackHandlersManagerProvider : ISessionStackHandlersManagerProvider { 
        [Import]
        internal IIntellisenseSessionStackMapService IntellisenseSessionsStackMapService { get; set; }
        SessionStackHandlersManager manager;
        public ISessionStackHandlersManager GetManager() {
            // The manager keeps the service it was given, so the import must be set before the
            // first call.
            if (manager == null)
                manager = new SessionStackHandlersManager(IntellisenseSessionsStackMapService);
            return manager;
        }
    }
}
