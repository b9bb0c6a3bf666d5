namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Ready-made filters for the common kinds of declarations, and the tests behind them. A
	/// member is what the element model says is one (IElement.IsMember): a type's method,
	/// property, event or field; not a type, a local, a parameter or an accessor.
	/// </summary>
	public static class ElementFilters
	{
		public static readonly ElementFilterBase Member = new PredicateElementFilter(IsMember);
		public static readonly ElementFilterBase NonPrivateMember = new PredicateElementFilter(IsNonPrivateMember);
		public static readonly ElementFilterBase Type = new PredicateElementFilter(IsType);
		public static readonly ElementFilterBase Namespace = new PredicateElementFilter(IsNamespace);
		public static readonly ElementFilterBase Method = new PredicateElementFilter(IsMethod);
		public static readonly ElementFilterBase Constructor = new PredicateElementFilter(IsConstructor);
		public static readonly ElementFilterBase Destructor = new PredicateElementFilter(IsDestructor);
		public static readonly ElementFilterBase Property = new PredicateElementFilter(IsProperty);
		public static readonly ElementFilterBase Event = new PredicateElementFilter(IsEvent);
		public static readonly ElementFilterBase Field = new PredicateElementFilter(IsField);
		public static readonly ElementFilterBase Local = new PredicateElementFilter(IsLocal);
		public static readonly ElementFilterBase PublicParameterLessMethod = new PredicateElementFilter(IsPublicParameterLessMethod);

		public static bool IsMember(IElement element)
		{
			return element != null && element.IsMember;
		}
		/// <summary>Anything with a visibility other than private, nested types included.</summary>
		public static bool IsNonPrivateMember(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			return member != null && member.Visibility != MemberVisibility.Private;
		}
		/// <summary>A member declared extern (its body lives outside the source).</summary>
		public static bool IsExternMember(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			return member != null && member.IsExtern;
		}
		public static bool IsType(IElement element)
		{
			return element is ITypeElement;
		}
		public static bool IsNamespace(IElement element)
		{
			return element is INamespaceElement;
		}
		public static bool IsTypeOrNamespace(IElement element)
		{
			return IsType(element) || IsNamespace(element);
		}
		public static bool IsMethod(IElement element)
		{
			return element is IMethodElement;
		}
		public static bool IsConstructor(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsConstructor;
		}
		public static bool IsDestructor(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsDestructor;
		}
		public static bool IsProperty(IElement element)
		{
			return element is IPropertyElement;
		}
		public static bool IsEvent(IElement element)
		{
			return element is IEventElement;
		}
		public static bool IsField(IElement element)
		{
			IBaseVariable variable = element as IBaseVariable;
			return variable != null && variable.IsField;
		}
		public static bool IsLocal(IElement element)
		{
			IBaseVariable variable = element as IBaseVariable;
			return variable != null && variable.IsLocal;
		}
		static bool IsPublicParameterLessMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			if (method == null || method.Visibility != MemberVisibility.Public)
				return false;
			return method.Parameters == null || method.Parameters.Count == 0;
		}
		/// <summary>True for System.Void, the type a method without a result returns.</summary>
		public static bool IsVoidType(ITypeElement type)
		{
			return type != null && type.FullName == "System.Void";
		}
		/// <summary>
		/// True for a reference to void as written in any language (void, Void, System.Void). A
		/// missing reference is no void reference.
		/// </summary>
		public static bool IsVoidTypeRef(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return false;
			string name = typeRef.Name;
			return name == "void" || name == "System.Void" || string.Compare(name, "Void", true) == 0;
		}
	}
}
