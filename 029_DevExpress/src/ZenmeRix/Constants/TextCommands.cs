namespace DevExpress.ZenmeRix.Constants
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	/// <summary>
	/// Text commands for expansion text. Each member formats its command through
	/// CodeRush.TextCommands.Format on each call, so it follows the current command delimiters.
	/// </summary>
	public sealed partial class TextCommands
	{
		private TextCommands() { }

		public static string Link(string name)
		{
			return CodeRush.TextCommands.Format("Link", name);
		}
		public static string MultiLink(string name)
		{
			return CodeRush.TextCommands.Format("MultiLink", name);
		}
		/// <summary>A link between Caret and BlockAnchor, so the link's text comes out selected.</summary>
		public static string SelectedLink(string name)
		{
			return Caret + Link(name) + BlockAnchor;
		}
		public static string Caret
		{
			get { return CodeRush.TextCommands.Format("Caret"); }
		}
		public static string BlockAnchor
		{
			get { return CodeRush.TextCommands.Format("BlockAnchor"); }
		}
		public static string GotoCutPoint
		{
			get { return CodeRush.TextCommands.Format("GotoCutPoint"); }
		}
		public static string GotoInsertionPoint
		{
			get { return CodeRush.TextCommands.Format("GotoInsertionPoint"); }
		}
		public static string BeginFormat
		{
			get { return CodeRush.TextCommands.Format("BeginFormat"); }
		}
		public static string EndFormat
		{
			get { return CodeRush.TextCommands.Format("EndFormat"); }
		}
		public static string Marker
		{
			get { return CodeRush.TextCommands.Format("Marker"); }
		}
		public static string Field(string name)
		{
			return CodeRush.TextCommands.Format("Field", name);
		}
		public static string Field(string name, string description)
		{
			return CodeRush.TextCommands.Format("Field", name, description);
		}
		public static string FieldStart()
		{
			return CodeRush.TextCommands.Format("FieldStart");
		}
		public static string FieldStart(string description)
		{
			return CodeRush.TextCommands.Format("FieldStart", description);
		}
		public static string FieldEnd()
		{
			return CodeRush.TextCommands.Format("FieldEnd");
		}
		public static string FinalTarget
		{
			get { return CodeRush.TextCommands.Format("FinalTarget"); }
		}
		public static string FinalTargetStart
		{
			get { return CodeRush.TextCommands.Format("FinalTargetStart"); }
		}
		public static string FinalTargetEnd
		{
			get { return CodeRush.TextCommands.Format("FinalTargetEnd"); }
		}
	}
}
