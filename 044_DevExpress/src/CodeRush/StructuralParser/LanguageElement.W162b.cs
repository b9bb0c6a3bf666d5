namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The file the element lies in as its project holds it (the disk file, which knows whether
		/// it is a link and to which project and solution it belongs); the parsed file where the
		/// project holds none.
		/// </summary>
		public SourceFile GetSourceFile()
		{
			return SourceModelUtils.GetSourceFileProxy(this) ?? FileNode;
		}
		/// <summary>
		/// The type declared here as the project's source model holds it, with all its partial
		/// declarations (found by its full name from here); null for an element that declares no
		/// type or without a source model.
		/// </summary>
		public IElement GetFromLiteModel()
		{
			if (!(this is ITypeElement) || !ParserServices.HasSourceModelService)
				return null;
			return ParserServices.SourceModelService.FindType(FullName, this);
		}
	}
}
