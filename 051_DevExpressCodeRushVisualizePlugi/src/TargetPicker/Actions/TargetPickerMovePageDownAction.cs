/*
 * Editor action that moves an active target picker down by one page of positions through the
 * MEF-imported service.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Actions {
	[ExportAction]
	public class TargetPickerMovePageDownAction : ActionBase {
		/// <summary>
		/// Page size used twice: it builds the Description, which reads "Move target picker down to
		/// 10 positions", and it is the step passed to MoveDown.
		/// </summary>
		public const int INT_PageDownPositions = 10;
		public override string ActionName { get; } = "TargetPickerMovePageDown";
		public override string Description { get; } = "Move target picker down to " + INT_PageDownPositions + " positions";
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
			Service.MoveDown(INT_PageDownPositions);
			info.Handled = true;
		}
		protected override void TrackEventDoExecuteAction() { }
	}
}
