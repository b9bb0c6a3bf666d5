/*
 * Shared base for reference-navigation actions. Each subclass supplies the engine, and every
 * helper here fetches it again on each call. A null engine turns every operation into false,
 * including availability.
 */
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;

namespace DevExpress.CodeRush.References.Actions
{
    public abstract class NavReferenceActionBase : ActionBase
    {
        protected abstract INextReferenceEngine GetNextReferenceEngine();

        protected override void QueryStatus(ActionQueryStatusInfo info)
        {
            info.Flags = ActionQueryStatusFlags.Supported;
            // The command is always reported as Supported. It also gets the Enabled flag only when
            // an engine exists and says it can navigate.
            if (GetAvailability(string.Empty))
                info.Flags |= ActionQueryStatusFlags.Enabled;
        }

        /// <summary>
        /// Returns the engine's own result, so false means either no engine or a refusal from the
        /// engine.
        /// </summary>
        protected bool HighlightReferences()
        {
            var engine = GetNextReferenceEngine();
            if (engine == null)
                return false;
            return engine.HighlightReferences();
        }

        protected bool TabToNextReference()
        {
            var engine = GetNextReferenceEngine();
            if (engine == null)
                return false;
            return engine.TabToNextReference();
        }
        protected bool TabToPreviousReference()
        {
            var engine = GetNextReferenceEngine();
            if (engine == null)
                return false;
            return engine.TabToPreviousReference();
        }

        public override bool GetAvailability(string parameters)
        {
            var engine = GetNextReferenceEngine();
            if (engine == null)
                return false;
            return engine.CanNavigate();
        }
        /// <summary>
        /// These defaults apply to all subclasses unless they are overridden, as
        /// NextReferenceAction does with SyncHostShortcut.
        /// </summary>
        public override bool Register { get { return true; } }
        public override bool RegisterInHost { get { return true; } }
        public override bool SyncHostShortcut { get { return true; } }
    }
}
