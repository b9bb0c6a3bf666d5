/*
 * Base for editor actions that wrap the current selection in a named embedding. A subclass
 * supplies only EmbeddingName, and both running and the status query pass that name to the
 * injected smart-selection service. Running sets Handled from the service's boolean result. The
 * status query always reports Available and adds Checked only when the service finds an embedding
 * for the name. Exceptions from either path are logged and swallowed.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    public abstract class EmbedAction : ActionBase
    {
        public abstract string EmbeddingName { get; }

        /// <summary>
        /// Filled in by MEF composition through the Import attribute.
        /// </summary>
        [Import]
        internal ISmartSelectionService SmartSelection
        {
            get;
            set;
        }

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            try
            {
                info.Handled = SmartSelection.EmbedSelection(EmbeddingName);
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
#pragma warning restore CA1031
        }

        protected override void QueryStatus(ActionQueryStatusInfo info)
        {
            // This is set before the try, so the action stays listed as Available even when the
            // lookup throws.
            info.Flags = ActionQueryStatusFlags.Available;
            try
            {
                if (SmartSelection.FindAvailableEmbedding(EmbeddingName) != null)
                    info.Flags |= ActionQueryStatusFlags.Checked;
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
#pragma warning restore CA1031
        }

        public override bool RegisterInHost
        {
            get { return true; }
        }

        public override bool SyncHostShortcut
        {
            get { return true; }
        }
    }
}
