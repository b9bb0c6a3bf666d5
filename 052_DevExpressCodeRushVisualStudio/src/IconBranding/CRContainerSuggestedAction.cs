/*
 * Wraps a set of suggested actions in a single light-bulb entry that does nothing itself and only
 * carries a label and nested action sets. HasActionSets is always true and GetActionSetsAsync
 * hands back the sets given to the constructor. Invoke is empty, and there is no icon, preview or
 * telemetry id. GetFirstSuggestedAction walks down to the first action of the first set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    public class CRContainerSuggestedAction : ISuggestedAction {
        public CRContainerSuggestedAction(string text, IEnumerable<SuggestedActionSet> actionSets) {
            DisplayText = text;
            this.actionSets = actionSets;
        }
        IEnumerable<SuggestedActionSet> actionSets;
        /// <summary>
        /// Returns null when the stored sets are null, when there is no first set, or when that set
        /// has no actions, so callers get either a real action or null.
        /// </summary>
        public ISuggestedAction GetFirstSuggestedAction() {
            IEnumerable<SuggestedActionSet> sets = actionSets;
            if (sets == null)
                return null;
            SuggestedActionSet set = sets.FirstOrDefault();
            if (set == null)
                return null;
            IEnumerable<ISuggestedAction> actions = set.Actions;
            if (actions == null)
                return null;
            return actions.FirstOrDefault();
        }
        public string DisplayText { get; private set; }
        public virtual bool HasActionSets => true;
        public bool HasPreview => false;
        public string IconAutomationText => DisplayText;
        public ImageMoniker IconMoniker => default(ImageMoniker);
        public string InputGestureText => null;
        public void Dispose() { }
        /// <summary>
        /// Wraps the exact sequence passed to the constructor in a completed task; if null was
        /// passed, the task's result is null.
        /// </summary>
        public Task<IEnumerable<SuggestedActionSet>> GetActionSetsAsync(CancellationToken cancellationToken) => Task.FromResult(actionSets);
        public Task<object> GetPreviewAsync(CancellationToken cancellationToken) => null;
        public void Invoke(CancellationToken cancellationToken) { }
        /// <summary>
        /// Always reports no telemetry id, leaving it as Guid.Empty.
        /// </summary>
        public bool TryGetTelemetryId(out Guid telemetryId) {
            telemetryId = Guid.Empty;
            return false;
        }
    }
}
