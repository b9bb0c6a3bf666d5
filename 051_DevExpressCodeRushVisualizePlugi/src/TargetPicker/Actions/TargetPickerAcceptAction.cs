/*
 * Editor action that accepts the target picker's current choice through the target picker service
 * that MEF injects via Import.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerAcceptAction : ActionBase {
		public override string ActionName { get; } = "TargetPickerAccept";
		public override string Description { get; } = "Accept target picker";
		[Import]
		public ITargetPickerService Service { get; set; }
		/// <summary>
		/// Both guards return before Handled is set, so with no service or an inactive picker the
		/// action stays unhandled.
		/// </summary>
		protected override void ExecuteAction(ActionExecuteInfo info) {
			if(Service == null)
				return;
			if(!Service.IsActive)
				return;
			Service.Accept();
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
