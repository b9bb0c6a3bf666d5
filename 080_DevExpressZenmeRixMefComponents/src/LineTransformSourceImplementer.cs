using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.MefComponents
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	/// <summary>
	/// The editor's line transform source for a view: each line's space above and below, vertical
	/// scale and right edge are those the core's view gives the line (unchanged while the view has
	/// no core view yet, or gives the line none).
	/// </summary>
	class LineTransformSourceImplementer : ILineTransformSource
	{
		readonly IWpfTextView _View;

		public LineTransformSourceImplementer(IWpfTextView view)
		{
			_View = view;
		}

		public LineTransform GetLineTransform(ITextViewLine line, double yPosition, ViewRelativePosition placement)
		{
			TextView coreView = FindCoreView();
			if (coreView == null)
				return line.DefaultLineTransform;
			int lineNumber = line.Start.GetContainingLine().LineNumber + 1;
			LineTransformation transformation = coreView.GetLineTransformation(lineNumber);
			if (transformation.IsEmpty)
				return line.DefaultLineTransform;
			return new LineTransform(transformation.TopSpace, transformation.BottomSpace, transformation.VerticalScale, transformation.Right);
		}

		TextView FindCoreView()
		{
			IVsEditorAdaptersFactoryService adapters = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel)) is Microsoft.VisualStudio.ComponentModelHost.IComponentModel componentModel ? componentModel.GetService<IVsEditorAdaptersFactoryService>() : null;
			IVsTextView vsView = adapters == null ? null : adapters.GetViewAdapter(_View);
			return vsView == null || !CodeRush.IsLoaded ? null : CodeRush.TextViews.FindTextView(vsView);
		}
	}
}
