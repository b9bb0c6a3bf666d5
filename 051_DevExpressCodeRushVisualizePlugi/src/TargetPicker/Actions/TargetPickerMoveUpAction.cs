/*
 * Editor action that moves the target picker one position up through the MEF-imported target
 * picker service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerMoveUpAction : ActionBase {
		public override string ActionName { get; } = "TargetPickerMoveUp";
		public override string Description { get; } = "Move target picker up";
		[Import]
		public ITargetPickerService Service { get; set; }
		/// <summary>
		/// Without a service or an active picker it returns early, leaving Handled unset; otherwise
		/// it steps by exactly 1 and marks the action handled.
		/// </summary>
		protected override void ExecuteAction(ActionExecuteInfo info) {
			if(Service == null)
				return;
			if(!Service.IsActive)
				return;
			Service.MoveUp(1);
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
