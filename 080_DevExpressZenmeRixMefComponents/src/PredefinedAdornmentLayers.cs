namespace DevExpress.ZenmeRix.MefComponents
{
	/// <summary>
	/// The editor's adornment layer names that this assembly orders its layers against: those of
	/// the served editor SDK, and the editor's own names of the layers that SDK no longer lists.
	/// </summary>
	static class PredefinedAdornmentLayers
	{
		public const string Text = Microsoft.VisualStudio.Text.Editor.PredefinedAdornmentLayers.Text;
		public const string Caret = Microsoft.VisualStudio.Text.Editor.PredefinedAdornmentLayers.Caret;
		public const string InterLineAdornment = "Inter Line Adornment";
		public const string SelectionAndProvisionHighlight = "SelectionAndProvisionHighlight";
	}
}
