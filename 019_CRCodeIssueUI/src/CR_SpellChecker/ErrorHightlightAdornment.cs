using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_SpellChecker
{
	/// <summary>
	/// A misspelt word's marker in a document (ErrorMarker.Adornment, added to the editor layer as the spell checker
	/// decorates an element): in each view of the document it draws as an ErrorHightlightAdornment.
	/// </summary>
	public class ErrorHightlightDocumentAdornment : TextDocumentAdornment
	{
		public ErrorHightlightDocumentAdornment(ErrorMarker marker)
			: base(ErrorHightlightAdornment.STR_Key, marker.Range)
		{
			Marker = marker;
		}

		public ErrorMarker Marker { get; private set; }
		public SourceRange Range { get { return Marker.Range; } }

		protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame)
		{
			return new ErrorHightlightAdornment(feature, frame, Marker);
		}
	}

	/// <summary>
	/// The wavy red line under a misspelt word in a view; the plug-in finds the marker under the caret through it (by its
	/// holder, the editor layer, and its key).
	/// </summary>
	public class ErrorHightlightAdornment : VisualObjectAdornment
	{
		public const string STR_Holder = ZenmeRixAdornmentLayers.Editor;
		public const string STR_Key = "CR_SpellChecker";
		const double WaveStep = 2;

		public ErrorHightlightAdornment(string feature, IElementFrame frame, ErrorMarker marker)
			: base(feature, frame)
		{
			Marker = marker;
		}

		public ErrorMarker Marker { get; private set; }

		public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
		{
			Color red = Color.ConvertFrom(System.Drawing.Color.Red);
			double left = geometry.StartRect.Left, right = geometry.EndRect.Left, bottom = geometry.StartRect.Bottom - 1;
			bool up = true;
			for (double x = left; x < right; x += WaveStep, up = !up)
				context.DrawLine(red, new Point(x, up ? bottom : bottom - WaveStep), new Point(x + WaveStep, up ? bottom - WaveStep : bottom));
		}
	}
}
