using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>An adornment bound to a span of its document's text, which it follows through edits.</summary>
	public class TextSpanDocumentAdornment : DocumentAdornment {
		public TextSpanDocumentAdornment(DocumentAdornmentHost host, IDocumentAdornmentModel model, string layer, IAdornmentTextSpanBinding binding)
			: base(host, model, layer) {
			Binding = binding;
		}
		public IAdornmentTextSpanBinding Binding { get; }

		protected internal override IElementFrame CreateFrame(ITextView textView) {
			return Binding?.CreateElementFrame(textView, Model as IAlignedWithLine);
		}
		public override bool IntersectsWith(TextSpan span) {
			if (Binding == null)
				return false;
			TextSpan own = Binding.TextSpan;
			return own.IntersectsWith(span) || span.Contains(own) || (own.IsEmpty && span.Start <= own.Start && own.Start <= span.End);
		}
		internal override void OnRemoved() {
			base.OnRemoved();
			Binding?.CleanUp();
		}
	}
}
