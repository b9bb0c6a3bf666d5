namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The declarations that enclose an element (its ancestors, never the element itself).</summary>
	public abstract partial class LanguageElement
	{
		T GetAncestor<T>() where T : class
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				T result = parent as T;
				if (result != null)
					return result;
			}
			return null;
		}

		public ITypeElement ParentType { get { return GetAncestor<ITypeElement>(); } }
		/// <summary>The nearest ancestor that is a member (a field, not a local) or a type.</summary>
		public IMemberElement ParentMember
		{
			get
			{
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
					if (parent is IMemberElement && (parent.IsMember || parent.IsTypeDeclaration))
						return (IMemberElement)parent;
				return null;
			}
		}
		public IMethodElement ParentMethod { get { return GetAncestor<IMethodElement>(); } }
		public IPropertyElement ParentProperty { get { return GetAncestor<IPropertyElement>(); } }
		public IEventElement ParentEvent { get { return GetAncestor<IEventElement>(); } }
		public INamespaceElement ParentNamespace { get { return GetAncestor<INamespaceElement>(); } }

		/// <summary>The nearest enclosing type declaration (class, struct, interface, enumeration, delegate).</summary>
		public TypeDeclaration GetParentTypeDeclaration()
		{
			return GetAncestor<TypeDeclaration>();
		}
		/// <summary>
		/// The nearest enclosing class, interface or struct, C++/CLI's ref, value and interface kinds among them (an
		/// enumeration or delegate is passed over).
		/// </summary>
		public TypeDeclaration GetParentClassInterfaceStructOrModule()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent is Class || parent is Interface || parent is Struct || parent.ElementType == LanguageElementType.Module)
					return parent as TypeDeclaration;
			}
			return null;
		}
		public Namespace GetParentNamespace()
		{
			return GetAncestor<Namespace>();
		}
		public Method GetParentMethod()
		{
			return GetAncestor<Method>();
		}
		public Property GetParentProperty()
		{
			return GetAncestor<Property>();
		}
		public Event GetParentEvent()
		{
			return GetAncestor<Event>();
		}
		public Class GetParentClass()
		{
			return GetAncestor<Class>();
		}
		/// <summary>The nearest enclosing class, interface or struct.</summary>
		public TypeDeclaration GetParentClassInterfaceOrStruct()
		{
			return GetParent(LanguageElementType.Class, LanguageElementType.Interface, LanguageElementType.Struct) as TypeDeclaration;
		}
		/// <summary>As ParentMethodOrAccessor: the element itself when it is a method or accessor.</summary>
		public LanguageElement GetParentMethodOrAccessor()
		{
			return ParentMethodOrAccessor as LanguageElement;
		}
		/// <summary>As ParentMethodOrPropertyOrEvent.</summary>
		public LanguageElement GetParentMethodOrPropertyOrEvent()
		{
			return ParentMethodOrPropertyOrEvent as LanguageElement;
		}
		/// <summary>The nearest enclosing method or property accessor (get, set), or null.</summary>
		public LanguageElement GetParentMethodOrPropertyAccessor()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is Method || parent is PropertyAccessor)
					return parent;
			return null;
		}
		/// <summary>The nearest enclosing method or event accessor (add, remove, raise), or null.</summary>
		public LanguageElement GetParentMethodOrEventAccessor()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is Method || parent is EventAccessor)
					return parent;
			return null;
		}
		/// <summary>The enclosing method; failing that, the enclosing property.</summary>
		public LanguageElement GetParentMethodOrProperty()
		{
			return GetParent(LanguageElementType.Method) ?? GetParent(LanguageElementType.Property);
		}
	
		/// <summary>
		/// The first child of the given kind; with <paramref name="recursive"/>, the first such
		/// element below this one, searched depth first (detail nodes before child nodes).
		/// </summary>
		public LanguageElement FindChildByElementType(LanguageElementType type, bool recursive)
		{
			if (!recursive)
				return FindChildByElementType(type);
			foreach (LanguageElement child in EnumerateChildren())
			{
				if (child.ElementType == type)
					return child;
				LanguageElement result = child.FindChildByElementType(type, true);
				if (result != null)
					return result;
			}
			return null;
		}
	}
}
