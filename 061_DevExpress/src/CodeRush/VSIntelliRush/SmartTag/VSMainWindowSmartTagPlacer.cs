/*
 * Works out where a smart-tag window appears and which window owns it inside Visual Studio. It
 * tries three placements in order: the screen center if the session asks for it, then the bounds
 * of the session's target UI element, then the caret rectangle in the active WPF text view. If
 * none of these is available, the base options are used unchanged. Each rectangle is mapped to
 * screen coordinates and then multiplied by WpfHelper's device scale factors.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Intellisense.SmartTag;
using DevExpress.CodeRush.VisualStudio;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VSIntelliRush.SmartTag {
	[Export(typeof(IMainWindowSmartTagPlacer))]
	public class VSMainWindowSmartTagPlacer : MainWindowSmartTagPlacer {
		[Import]
		public IVsServices VsServices { get; set; }
		[Import]
		public IActiveContextServices ActiveContext { get; set; }
		protected override PlacementOptions GetPlacementOptions() {
			var options = base.GetPlacementOptions();
			if (CenterUI) {
				options.PlacementMode = PlacementMode.ScreenCenter;
				return options;
			}
			var element = Session?.Properties?.TargetUIElement as FrameworkElement;
			if (element != null) {
				var targetRect = element.PointToScreen(new Point(element.ActualWidth, element.ActualHeight));
				var origin = element.PointToScreen(new Point(0, 0));
				// The screen points of the element's origin and far corner give its rectangle, and
				// the size is the corner minus the origin. Every value is then scaled; for
				// example, origin (100,200) at scale 1.5 becomes (150,300).
				options.TargetRect = new Rect(origin.X * WpfHelper.DeviceScaleX, origin.Y * WpfHelper.DeviceScaleY,
					(targetRect.X - origin.X) * WpfHelper.DeviceScaleX, (targetRect.Y - origin.Y) * WpfHelper.DeviceScaleY);
				options.PlacementMode = PlacementMode.TargetRect;
				return options;
			}
			if (VsServices == null)
				return options;
			var txtView = VsServices.GetActiveWpfTextView();
			if (txtView == null)
				return options;
			// The text view's visual element maps the caret's viewport coordinates to screen space;
			// without it the base options stay.
			var visual = txtView.VisualElement;
			if (visual == null)
				return options;
			// Caret coordinates are in text-view space. Subtracting the viewport's left and top
			// makes them relative to the visual element before PointToScreen maps them to the
			// screen.
			var bottomRight = visual.PointToScreen(new Point(txtView.Caret.Right - txtView.ViewportLeft, txtView.Caret.Bottom - txtView.ViewportTop));
			var topLeft = visual.PointToScreen(new Point(txtView.Caret.Left - txtView.ViewportLeft, txtView.Caret.Top - txtView.ViewportTop));
			options.TargetRect = new Rect(topLeft.X * WpfHelper.DeviceScaleX, topLeft.Y * WpfHelper.DeviceScaleY,
				(bottomRight.X - topLeft.X) * WpfHelper.DeviceScaleX, (bottomRight.Y - topLeft.Y) * WpfHelper.DeviceScaleY);
			options.PlacementMode = PlacementMode.TargetRect;
			return options;
		}
		/// <summary>
		/// Prefers the window that contains the active text view and falls back to the base
		/// implementation's window.
		/// </summary>
		protected override Window GetParentWindow() {
			var parent = VsServices?.GetActiveWpfTextView() as DependencyObject;
			if (parent != null) {
				var parentWindow = parent.GetParentWindow();
				if (parentWindow != null)
					return parentWindow;
			}
			return base.GetParentWindow();
		}
		/// <summary>
		/// True only when the session and its properties both exist and CenterUI is true.
		/// </summary>
		bool CenterUI => Session?.Properties?.CenterUI == true;
	}
}
