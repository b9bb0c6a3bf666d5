/*
 * Editor action that jumps the target picker to its last position through the MEF-imported target
 * picker service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerMoveEndAction : ActionBase {
		public override string ActionName { get; } = "TargetPickerMoveEnd";
		public override string Description { get; } = "Move target picker to the last position";
		[Import]
		public ITargetPickerService Service { get; set; }
		/// <summary>
		/// MoveEnd is called and Handled set only when a service was injected and the picker is
		/// active; in every other case the action stays unhandled.
		/// </summary>
		protected override void ExecuteAction(ActionExecuteInfo info) {
			if(Service == null)
				return;
			if(!Service.IsActive)
				return;
			Service.MoveEnd();
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
