/*
 * Editor action that cancels an active target picker through the MEF-imported target picker
 * service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerCancelAction : ActionBase {
		public override string ActionName { get; } = "TargetPickerCancel";
		public override string Description { get; } = "Cancel target picker";
		[Import]
		public ITargetPickerService Service { get; set; }
		/// <summary>
		/// Cancel runs, and Handled becomes true, only when a service was injected and the picker
		/// is active; otherwise the action is left unhandled.
		/// </summary>
		protected override void ExecuteAction(ActionExecuteInfo info) {
			if(Service == null)
				return;
			if(!Service.IsActive)
				return;
			Service.Cancel();
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
