using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_CreateMethodContract
{
	/// <summary>
	/// The preview of a method contract refactoring: the file changes it would make, shown in the
	/// editor by the core's PreviewPainter while the refactoring is previewed.
	/// </summary>
	public class PreviewHelper
	{
		PreviewPainter _Painter;
		TextView _View;

		public void PreparePreview(FileChangeCollection changes)
		{
			HidePreview();
			_Painter = new PreviewPainter();
			_Painter.AddPreviewForChanges(changes);
		}

		public void Paint(TextView textView)
		{
			if (_Painter == null || textView == null)
				return;
			_View = textView;
			_Painter.ShowPreview(textView);
		}

		public void HidePreview()
		{
			if (_Painter == null)
				return;
			_Painter.HidePreviewItems(_View);
			_Painter.HidePreviewWindows();
			_Painter.Dispose();
			_Painter = null;
			_View = null;
		}
	}
}
