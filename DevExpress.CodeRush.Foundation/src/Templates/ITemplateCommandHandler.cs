namespace DevExpress.CodeRush.Foundation.Templates {
	/// <summary>Expands templates as the user types: true when the typed character was taken (and the editor must not insert it).</summary>
	public interface ITemplateCommandHandler {
		bool Execute(char typedChar);
	}
}
