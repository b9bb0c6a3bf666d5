namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface ISourceTreeResolver
	{
		/// <summary>The member of a base type that the member overrides (SourceTreeResolver.GetBaseMember), or null.</summary>
		IMemberElement GetBaseMember(IMemberElement target);
	}
}
