namespace DevExpress.ZenmeRix.Constants
{
	public sealed partial class TextCommands
	{
		/// <summary>The text between Caret and BlockAnchor, so it comes out selected.</summary>
		public static string Selected(string text)
		{
			return Caret + text + BlockAnchor;
		}
	}
}
