using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A document adornment as one view shows it: its model, and its frame (where it is) in that view.</summary>
	public class TextViewAdornment {
		readonly IElementFrame frame;

		public TextViewAdornment(DocumentAdornment documentAdornment, ITextView textView, IElementFrame frame) {
			DocumentAdornment = documentAdornment;
			TextView = textView;
			this.frame = frame;
		}
		public DocumentAdornment DocumentAdornment { get; }
		public ITextView TextView { get; }
		public IDocumentAdornmentModel Model => DocumentAdornment?.Model;
		public string Layer => DocumentAdornment?.Layer;
		public IAdornmentTextSpanBinding Binding => (DocumentAdornment as TextSpanDocumentAdornment)?.Binding;

		public IElementFrame GetFrame() {
			return frame;
		}
		/// <summary>The rectangles the adornment covers in its view now; zero when it has no frame.</summary>
		public TextSpanFrameGeometry CalculateGeometry() {
			return frame?.CalculateGeometry() ?? TextSpanFrameGeometry.GetZeroGeometry();
		}
		internal void CleanUp() {
			frame?.CleanUp();
		}
		public override string ToString() {
			return string.Format("{0} ({1})", Model, Layer);
		}
	}
}
