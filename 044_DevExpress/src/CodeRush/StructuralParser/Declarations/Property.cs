using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A property or indexer. Its accessors (Get, Set) are its nodes; an indexer's parameters are
	/// detail nodes.
	/// </summary>
	[Serializable]
	public partial class Property : MemberWithParameters, IPropertyElement
	{
		bool _IsAutoImplemented;
		Expression _Initializer;

		public Property()
		{
		}
		public Property(string name)
			: base(name)
		{
		}
		public Property(string type, string name)
			: base(type, name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }

		public Get Getter { get { return FindAccessor<Get>(); } }
		public Set Setter { get { return FindAccessor<Set>(); } }
		/// <summary>An indexed property that implements an interface's (IList.Item) takes the name without the interface's qualifier (Item).</summary>
		public void SetIndexedPropertyNameWithoutImplementsQualifier()
		{
			int dot = Name == null ? -1 : Name.LastIndexOf('.');
			if (ParameterCount > 0 && dot >= 0)
				Name = Name.Substring(dot + 1);
		}
		T FindAccessor<T>() where T : PropertyAccessor
		{
			for (int i = 0; i < NodeCount; i++)
			{
				T accessor = Nodes[i] as T;
				if (accessor != null)
					return accessor;
			}
			return null;
		}
		public bool HasGetter { get { return Getter != null; } }
		public bool HasSetter { get { return Setter != null; } }
		/// <summary>True for a property marked read-only, or with a getter and no setter.</summary>
		public override bool IsReadOnly
		{
			get { return base.IsReadOnly || (HasGetter && !HasSetter); }
			set { base.IsReadOnly = value; }
		}
		public override bool IsWriteOnly
		{
			get { return base.IsWriteOnly || (HasSetter && !HasGetter); }
			set { base.IsWriteOnly = value; }
		}
		/// <summary>An indexer: a property with parameters.</summary>
		public bool IsIndexed { get { return ParameterList.CountOf(this) > 0; } }
		public bool IsAutoImplemented { get { return _IsAutoImplemented; } set { _IsAutoImplemented = value; } }

		/// <summary>The value the property starts with (an auto-property's = value), or null; a detail node.</summary>
		public Expression Initializer
		{
			get { return _Initializer; }
			set
			{
				if (_Initializer != null)
					RemoveDetailNode(_Initializer);
				_Initializer = value;
				if (value != null)
					AddDetailNode(value);
			}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Property property = source as Property;
			if (property != null)
				_Initializer = GetClonedReference(property, property._Initializer);
			Accessor.CloneAccessorsWithoutBodies(this, source as LanguageElement, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _Initializer)
				_Initializer = newElement as Expression;
		}

		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
		IExpression IPropertyElement.Initializer { get { return _Initializer; } }
		IMethodElement IPropertyElement.GetMethod { get { return Getter; } }
		IMethodElement IPropertyElement.SetMethod { get { return Setter; } }
	}

	/// <summary>
	/// The accessor of a property or event (get, set, add, remove, raise): a method-like member
	/// whose body is its nodes. Its type and parameters are those of the property or event it
	/// belongs to.
	/// </summary>
	[Serializable]
	public abstract class Accessor : Member, IMethodElement
	{
		protected Accessor()
		{
		}
		protected Accessor(string name)
			: base(name)
		{
		}

		/// <summary>An accessor is part of its property or event, not a member of its own.</summary>
		public override bool IsMember { get { return false; } }
		/// <summary>Without a visibility of its own, an accessor has its owner's.</summary>
		protected override MemberVisibility GetDefaultVisibility()
		{
			AccessSpecifiedElement owner = Parent as AccessSpecifiedElement;
			return owner != null ? owner.Visibility : base.GetDefaultVisibility();
		}

		protected virtual bool ReturnsValue { get { return false; } }

		/// <summary>The parameters written on the accessor (Set(ByVal value As Integer), AddHandler(ByVal value As EventHandler)), in order.</summary>
		public ParameterList Parameters { get { return ParameterList.Of(this); } }
		public void AddParameter(Param parameter)
		{
			AddDetailNode(parameter);
		}

		/// <summary>
		/// For a property or event cloned up to members: its accessors are copied, without their
		/// bodies (the member's own nodes, which the clone leaves out, are the accessors).
		/// </summary>
		internal static void CloneAccessorsWithoutBodies(LanguageElement clone, LanguageElement source, ElementCloneOptions options)
		{
			if (!options.CloneUpToMembers || !options.CloneNodes)
				return;
			ElementCloneOptions accessorOptions = new ElementCloneOptions();
			accessorOptions.CloneNodes = false;
			accessorOptions.CloneRegions = options.CloneRegions;
			accessorOptions.KeepAccessSpecifierTemplate = options.KeepAccessSpecifierTemplate;
			for (int i = 0; i < source.NodeCount; i++)
			{
				Accessor accessor = source.Nodes[i] as Accessor;
				if (accessor != null)
					clone.AddNode((LanguageElement)accessor.Clone(accessorOptions));
			}
		}

		MethodTypeEnum IMethodElement.MethodType { get { return ReturnsValue ? MethodTypeEnum.Function : MethodTypeEnum.Void; } }
		bool IMethodElement.IsConstructor { get { return false; } }
		bool IMethodElement.IsDestructor { get { return false; } }
		bool IMethodElement.IsExtensionMethod() { return false; }
		bool IMethodElement.IsExtensionMethod(ISourceTreeResolver resolver) { return false; }
		bool IMethodElement.IsClassOperator { get { return false; } }
		bool IMethodElement.IsAsynchronous { get { return false; } }
		bool IMethodElement.IsMemberFunctionConst { get { return false; } }
		bool IMethodElement.IsWebMethod { get { return false; } }
		bool IMethodElement.IsImplicitCast { get { return false; } }
		bool IMethodElement.IsExplicitCast { get { return false; } }
		bool IMethodElement.IsInitializeComponent() { return false; }
		IExpressionCollection IMethodElement.HandlesExpressions { get { return HandlesExpressions; } }
		IExpressionCollection IMethodElement.ImplementsExpressions { get { return ImplementsExpressions; } }
		IBaseVariable IMethodElement.ImplicitVariable { get { return ImplicitVariable; } }
		/// <summary>True when the accessor has a body (get { ... }), false for get;</summary>
		protected override bool HasDelimitedBlockByDefault { get { return NodeCount > 0; } }
		IParameterElementCollection IWithParameters.Parameters
		{
			get { return Parent == null ? ParameterList.Of(this) : ParameterList.Of(Parent); }
		}
		ITypeReferenceExpression IHasType.Type
		{
			get
			{
				if (!ReturnsValue)
					return null;
				Member owner = Parent as Member;
				return owner != null ? owner.MemberTypeReference : null;
			}
		}
		ITypeParameterCollection IGenericElement.TypeParameters { get { return TypeParameters; } }
		IGenericElement IGenericElement.GenericTemplate { get { return null; } }
		bool IGenericElement.IsActivatedGeneric { get { return false; } }
	}

	/// <summary>The get or set accessor of a property.</summary>
	[Serializable]
	public abstract partial class PropertyAccessor : Accessor
	{
		TypeReferenceExpression _AccessorType;

		protected PropertyAccessor(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The type the accessor gets or sets: the one set on it (a prototype, which has no
		/// property around it), else its property's type.
		/// </summary>
		public TypeReferenceExpression AcessorType
		{
			get
			{
				if (_AccessorType != null)
					return _AccessorType;
				Member owner = Parent as Member;
				return owner != null ? owner.MemberTypeReference : null;
			}
			set { _AccessorType = value; }
		}
		/// <summary>A C++/CLI accessor declared without a body (int get();).</summary>
		public bool IsPrototype { get; set; }
	}

	[Serializable]
	public class Get : PropertyAccessor
	{
		public Get()
			: base("get")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PropertyAccessorGet; } }
		protected override bool ReturnsValue { get { return true; } }
	}

	[Serializable]
	public class Set : PropertyAccessor
	{
		public Set()
			: base("set")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PropertyAccessorSet; } }
	}

	/// <summary>An event; its accessors (add, remove, raise) are its nodes.</summary>
	[Serializable]
	public partial class Event : MemberWithParameters, IEventElement
	{
		public Event()
		{
		}
		public Event(string name)
			: base(name)
		{
		}
		public Event(string type, string name)
			: base(type, name)
		{
		}
		/// <summary>C++/CLI: an event whose type is an interface class (event interface class I e).</summary>
		public bool IsInterfaceEvent { get; set; }

		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }

		Expression _Initializer;
		IElementCollection _ImplicitElements;

		/// <summary>The value the event starts with (event EventHandler E = null): a detail node, or null.</summary>
		public Expression Initializer
		{
			get { return _Initializer; }
			set
			{
				if (_Initializer != null)
					RemoveDetailNode(_Initializer);
				_Initializer = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		/// <summary>The elements Visual Basic declares for the event (its EHandler delegate, its EEvent field); their parent is the event.</summary>
		public IElementCollection ImplicitElements
		{
			get
			{
				if (_ImplicitElements == null)
					_ImplicitElements = new IElementCollection();
				return _ImplicitElements;
			}
		}
		public void AddImplicitElement(LanguageElement element)
		{
			ImplicitElements.Add(element);
			element.SetParent(this);
		}

		public EventAdd Adder { get { return FindAccessor<EventAdd>(); } }
		/// <summary>Whether code generated for the event writes its add, remove and raise accessors; true until set.</summary>
		public bool GenerateAccessors { get; set; } = true;
		public EventRemove Remover { get { return FindAccessor<EventRemove>(); } }
		public EventRaise Raise { get { return FindAccessor<EventRaise>(); } }
		T FindAccessor<T>() where T : Accessor
		{
			for (int i = 0; i < NodeCount; i++)
			{
				T accessor = Nodes[i] as T;
				if (accessor != null)
					return accessor;
			}
			return null;
		}

		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Accessor.CloneAccessorsWithoutBodies(this, source as LanguageElement, options);
			Event @event = source as Event;
			if (@event == null)
				return;
			_Initializer = GetClonedReference(@event, @event._Initializer);
			_ImplicitElements = null;
			if (@event._ImplicitElements != null)
				foreach (LanguageElement element in @event._ImplicitElements)
					AddImplicitElement((LanguageElement)element.Clone(options));
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _Initializer)
				_Initializer = newElement as Expression;
		}

		IMethodElement IEventElement.AddMethod { get { return Adder; } }
		IMethodElement IEventElement.RemoveMethod { get { return Remover; } }
		IExpression IEventElement.Initializer { get { return Initializer; } }
	}

	/// <summary>The add, remove or raise accessor of an event; parameters written on it (Visual Basic) are its detail nodes.</summary>
	[Serializable]
	public abstract class EventAccessor : Accessor
	{
		protected EventAccessor(string name)
			: base(name)
		{
		}
		/// <summary>The name of the event the accessor belongs to; null outside an event.</summary>
		public string EventName
		{
			get
			{
				Event owner = Parent as Event;
				return owner == null ? null : owner.Name;
			}
		}

	}

	[Serializable]
	public class EventAdd : EventAccessor
	{
		public EventAdd()
			: base("add")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventAdd; } }
	}

	[Serializable]
	public class EventRemove : EventAccessor
	{
		public EventRemove()
			: base("remove")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventRemove; } }
	}

	[Serializable]
	public class EventRaise : EventAccessor
	{
		public EventRaise()
			: base("raise")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventRaise; } }
	}
}
