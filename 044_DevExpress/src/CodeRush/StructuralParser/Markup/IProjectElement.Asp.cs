namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IProjectElement
	{
		/// <summary>True where the namespaces that web.config imports for ASP.NET pages apply to the project's code (a web site without a project file).</summary>
		bool CanUseAspImportedNamespaces { get; }
	}
}
