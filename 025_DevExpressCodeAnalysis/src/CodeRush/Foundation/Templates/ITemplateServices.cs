using System;

namespace DevExpress.CodeRush.Foundation.Templates {
	/// <summary>The engine's templates as other features follow them: raised before a template is expanded (by <see cref="TemplateEngine"/>).</summary>
	public interface ITemplateServices {
		event EventHandler BeforeExpanded;
	}
}
