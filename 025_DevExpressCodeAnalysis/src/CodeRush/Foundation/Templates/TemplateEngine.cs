using System.ComponentModel.Composition;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Templates {
	public interface ITemplateEngine {
		void ExpandTemplate(IExpansionContext context, TemplateInfo templateInfo);
	}

	/// <summary>
	/// The second engine's template engine: writes a template's text at the context's position, the text of each
	/// «Field(text)» in place of it, and then selects the first field, else puts the caret at «Caret» (else after the text).
	/// </summary>
	[Export(typeof(ITemplateEngine))]
	[Export(typeof(ITemplateServices))]
	public class TemplateEngine : ITemplateEngine, ITemplateServices {
		public event System.EventHandler BeforeExpanded;

		static readonly Regex commands = new Regex("«Caret»|«Field\\(([^)»]*)\\)»");

		public void ExpandTemplate(IExpansionContext context, TemplateInfo templateInfo) {
			string expansion = templateInfo?.TemplateData?.Expansion;
			if (context?.TextBuffer == null || expansion == null)
				return;
			BeforeExpanded?.Invoke(this, System.EventArgs.Empty);
			var text = new StringBuilder();
			int caret = -1, fieldStart = -1, fieldEnd = -1, last = 0;
			foreach (Match command in commands.Matches(expansion)) {
				text.Append(expansion, last, command.Index - last);
				last = command.Index + command.Length;
				if (!command.Groups[1].Success) {
					caret = text.Length;
					continue;
				}
				if (fieldStart < 0)
					fieldStart = text.Length;
				text.Append(command.Groups[1].Value);
				if (fieldEnd < 0)
					fieldEnd = text.Length;
			}
			text.Append(expansion, last, expansion.Length - last);
			int position = context.Position;
			context.TextBuffer.Insert(position, text.ToString());
			ITextView view = context.TextView;
			if (view == null)
				return;
			if (fieldStart >= 0) {
				view.Selection.Select(position + fieldStart, position + fieldEnd);
				view.Caret.MoveTo(position + fieldEnd);
				return;
			}
			view.Caret.MoveTo(position + (caret >= 0 ? caret : text.Length));
		}
	}
}
