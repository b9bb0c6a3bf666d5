/*
 * Registered action that moves to the next reference through the imported navigation engine.
 * Availability and the Enabled state come from the base class.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;

namespace DevExpress.CodeRush.References.Actions
{
    [ExportAction]
    public class NextReferenceAction : NavReferenceActionBase
    {
        public const string ActionNameText = "NextReference";
        public const string ActionDescriptionText = "Highlights the next reference.";

        [Import]
        public INextReferenceEngine NextReferenceEngine { get; set; }

        protected override INextReferenceEngine GetNextReferenceEngine()
        {
            // A null import is handled by the base helpers, which then return false.
            return NextReferenceEngine;
        }

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            // Handled mirrors the engine's answer, so a failed move leaves the command unhandled.
            info.Handled = TabToNextReference();
        }

        public override string ActionName
        {
            get
            {
                return ActionNameText;
            }
        }
        public override string Description
        {
            get
            {
                return ActionDescriptionText;
            }
        }
        /// <summary>
        /// This action turns off host shortcut syncing, unlike the base default of true.
        /// </summary>
        public override bool SyncHostShortcut
        {
            get
            {
                return false;
            }
        }
    }
}
