namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>
		/// True where the code can't give the element a visibility of its own: explicit interface members, the
		/// members of an interface, enum items, destructors, static constructors and what is declared
		/// outside a type or namespace (locals).
		/// </summary>
		public bool VisibilityIsFixed
		{
			get
			{
				if (IsExplicitInterfaceMember || this is EnumElement || ElementType == LanguageElementType.Destructor)
					return true;
				Method method = this as Method;
				if (method != null && method.IsConstructor && IsStatic)
					return true;
				LanguageElement parent = Parent;
				return parent is Interface || !(parent is TypeDeclaration || parent is Namespace || parent is SourceFile);
			}
		}
	}
}
