namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>
		/// True where the code can't give the element a visibility of its own: explicit interface members, the
		/// members of an interface, enum items, accessors, destructors, static constructors and what is declared
		/// outside a type or namespace (locals).
		/// </summary>
		public virtual bool VisibilityIsFixed
		{
			get
			{
				if (IsExplicitInterfaceMember || this is EnumElement || this is Accessor || ElementType == LanguageElementType.Destructor)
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
