namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface ISourceTreeResolver
	{
		/// <summary>The member of a base type that the member overrides (the member itself when it is abstract or virtual; null when it hides its base with new).</summary>
		IMemberElement GetBaseMember(IMemberElement target);
	}
}
