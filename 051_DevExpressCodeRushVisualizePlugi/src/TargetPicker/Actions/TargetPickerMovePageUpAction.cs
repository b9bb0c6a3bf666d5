/*
 * Editor action that moves an active target picker up by one page of positions through the
 * MEF-imported service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerMovePageUpAction : ActionBase {
		/// <summary>
		/// Page size used twice: it builds the Description, which reads "Move target picker up to
		/// 10 positions", and it is the step passed to MoveUp.
		/// </summary>
		public const int INT_PageUpPositions = 10;
		public override string ActionName { get; } = "TargetPickerMovePageUp";
		public override string Description { get; } = "Move target picker up to " + INT_PageUpPositions + " positions";
		[Import]
		public ITargetPickerService Service { get; set; }
		/// <summary>
		/// The guards leave the action unhandled when no service was injected or the picker is
		/// inactive.
		/// </summary>
		protected override void ExecuteAction(ActionExecuteInfo info) {
			if(Service == null)
				return;
			if(!Service.IsActive)
				return;
			Service.MoveUp(INT_PageUpPositions);
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
