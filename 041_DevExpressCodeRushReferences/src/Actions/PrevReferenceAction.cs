/*
 * Registered action that moves to the previous reference through the imported navigation engine.
 * It keeps the base class's default of syncing host shortcuts.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;

namespace DevExpress.CodeRush.References.Actions
{
    [ExportAction]
    public class PrevReferenceAction : NavReferenceActionBase
    {
        public const string ActionNameText = "PreviousReference";
        public const string ActionDescriptionText = "Highlights the previous reference.";

        [Import]
        public INextReferenceEngine NextReferenceEngine { get; set; }

        protected override INextReferenceEngine GetNextReferenceEngine()
        {
            return NextReferenceEngine;
        }

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            // Handled is false when there is no engine or the engine can't move back.
            info.Handled = TabToPreviousReference();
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
    }
}
