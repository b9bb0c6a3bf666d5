namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The brace settings used when no language service can load the IDE's own.</summary>
	public class DefaultBraceSettings : BraceSettings
	{
	}
}
