using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A declaration with a visibility and modifiers (static, abstract, ...), attributes and type
	/// parameters: the base of members and type declarations. The attribute sections and the
	/// generic modifier are detail nodes.
	/// </summary>
	[Serializable]
	public abstract partial class AccessSpecifiedElement : DelimiterCapableBlock, IHasAttributes
	{
		[Flags]
		internal enum Modifiers
		{
			None = 0,
			Static = 1,
			Abstract = 2,
			Virtual = 4,
			Override = 8,
			New = 16,
			Sealed = 32,
			Extern = 64,
			Partial = 128,
			ReadOnly = 256,
			Unsafe = 512,
			Volatile = 1024,
			Const = 2048,
			Iterator = 4096,
			WithEvents = 8192,
			Auto = 16384,
			Register = 32768,
			Mutable = 65536,
			Inline = 131072,
			Explicit = 262144,
			Friend = 524288,
			PureVirtual = 1048576,
			Default = 2097152,
			Overloads = 4194304,
			/// <summary>Not kept in the element's modifiers: a variable's typedef and a property without a getter, told by AccessSpecifiers.</summary>
			TypeDef = 8388608,
			WriteOnly = 16777216,
			/// <summary>Not kept in the element's modifiers either: an async method, told by AccessSpecifiers.</summary>
			Async = 33554432
		}

		MemberVisibility _Visibility;
		SourceRange _VisibilityRange;
		bool _VisibilitySet;
		Modifiers _Modifiers;
		GenericModifier _GenericModifier;
		Expression _NameQualifier;

		protected AccessSpecifiedElement()
		{
		}

		#region Visibility
		/// <summary>
		/// The visibility written for the element; without one, the language's default for where it
		/// stands (see GetDefaultVisibility).
		/// </summary>
		public MemberVisibility Visibility
		{
			get { return _VisibilitySet ? _Visibility : GetDefaultVisibility(); }
			set { SetVisibility(value); }
		}
		public void SetVisibility(MemberVisibility visibility)
		{
			_Visibility = visibility;
			_VisibilitySet = true;
		}
		/// <summary>The visibility a keyword (a C++ access label) gives, and where that keyword stands.</summary>
		public void SetVisibility(MemberVisibility visibility, Token visibilityToken)
		{
			SetVisibility(visibility);
			if (visibilityToken != null)
				_VisibilityRange = visibilityToken.Range;
		}
		/// <summary>The range of the visibility keyword(s) in the source; empty when none was written.</summary>
		public SourceRange VisibilityRange { get { return _VisibilityRange; } set { _VisibilityRange = value; } }
		/// <summary>True when no visibility was written (or set) for the element; setting it true drops the visibility set, false keeps the one in force.</summary>
		public bool IsDefaultVisibility
		{
			get { return !_VisibilitySet; }
			set
			{
				if (value)
					_VisibilitySet = false;
				else if (!_VisibilitySet)
					SetVisibility(GetDefaultVisibility());
			}
		}

		/// <summary>
		/// Public inside an interface or an enumeration and for a function in a file or namespace
		/// (a C++ free function), internal for a type outside any type, private otherwise.
		/// </summary>
		protected virtual MemberVisibility GetDefaultVisibility()
		{
			LanguageElement parent = Parent;
			if (parent != null && (parent.ElementType == LanguageElementType.Interface || parent.ElementType == LanguageElementType.Enumeration))
				return MemberVisibility.Public;
			if (this is Method && (parent is SourceFile || parent is Namespace))
				return MemberVisibility.Public;
			if (IsTypeDeclaration && !(parent is TypeDeclaration))
				return MemberVisibility.Internal;
			return MemberVisibility.Private;
		}
		#endregion

		#region Modifiers
		bool Get(Modifiers modifier)
		{
			return (_Modifiers & modifier) != 0;
		}
		void Set(Modifiers modifier, bool value)
		{
			if (value)
				_Modifiers |= modifier;
			else
				_Modifiers &= ~modifier;
		}
		public bool IsStatic { get { return Get(Modifiers.Static); } set { Set(Modifiers.Static, value); } }
		public bool IsAbstract { get { return Get(Modifiers.Abstract); } set { Set(Modifiers.Abstract, value); } }
		public bool IsVirtual { get { return Get(Modifiers.Virtual); } set { Set(Modifiers.Virtual, value); } }
		public bool IsOverride { get { return Get(Modifiers.Override); } set { Set(Modifiers.Override, value); } }
		public bool IsNew { get { return Get(Modifiers.New); } set { Set(Modifiers.New, value); } }
		public bool IsSealed { get { return Get(Modifiers.Sealed); } set { Set(Modifiers.Sealed, value); } }
		public bool IsExtern { get { return Get(Modifiers.Extern); } set { Set(Modifiers.Extern, value); } }
		public bool IsPartial { get { return Get(Modifiers.Partial); } set { Set(Modifiers.Partial, value); } }
		public virtual bool IsReadOnly { get { return Get(Modifiers.ReadOnly); } set { Set(Modifiers.ReadOnly, value); } }
		/// <summary>A Visual Basic WriteOnly member.</summary>
		public virtual bool IsWriteOnly { get { return Get(Modifiers.WriteOnly); } set { Set(Modifiers.WriteOnly, value); } }
		public bool IsUnsafe { get { return Get(Modifiers.Unsafe); } set { Set(Modifiers.Unsafe, value); } }
		public virtual bool IsVolatile { get { return Get(Modifiers.Volatile); } set { Set(Modifiers.Volatile, value); } }
		public virtual bool IsConst { get { return Get(Modifiers.Const); } set { Set(Modifiers.Const, value); } }
		public bool IsIterator { get { return Get(Modifiers.Iterator); } set { Set(Modifiers.Iterator, value); } }
		/// <summary>A Visual Basic WithEvents field.</summary>
		public bool IsWithEvents { get { return Get(Modifiers.WithEvents); } set { Set(Modifiers.WithEvents, value); } }
		/// <summary>The C++ storage and function specifiers (auto, register, mutable, inline, explicit, friend).</summary>
		public bool IsAuto { get { return Get(Modifiers.Auto); } set { Set(Modifiers.Auto, value); } }
		public bool IsRegister { get { return Get(Modifiers.Register); } set { Set(Modifiers.Register, value); } }
		public bool IsMutable { get { return Get(Modifiers.Mutable); } set { Set(Modifiers.Mutable, value); } }
		public bool IsInline { get { return Get(Modifiers.Inline); } set { Set(Modifiers.Inline, value); } }
		public bool IsExplicit { get { return Get(Modifiers.Explicit); } set { Set(Modifiers.Explicit, value); } }
		public bool IsFriend { get { return Get(Modifiers.Friend); } set { Set(Modifiers.Friend, value); } }
		/// <summary>A C++ pure virtual function (= 0).</summary>
		public bool IsPureVirtual { get { return Get(Modifiers.PureVirtual); } set { Set(Modifiers.PureVirtual, value); } }
		/// <summary>The default (indexed) property of its type (C++/CLI default, Visual Basic Default).</summary>
		public bool IsDefault { get { return Get(Modifiers.Default); } set { Set(Modifiers.Default, value); } }
		/// <summary>A Visual Basic Overloads member.</summary>
		public bool IsOverloads { get { return Get(Modifiers.Overloads); } set { Set(Modifiers.Overloads, value); } }
		/// <summary>Both const and volatile (C++ cv-qualified); setting it sets or clears both.</summary>
		public bool IsConstVolatile
		{
			get { return IsConst && IsVolatile; }
			set { IsConst = value; IsVolatile = value; }
		}
		/// <summary>A copy of the element's modifiers; changing the copy leaves the element as it is.</summary>
		public AccessSpecifiers AccessSpecifiers
		{
			get
			{
				Modifiers modifiers = _Modifiers;
				BaseVariable variable = this as BaseVariable;
				if (variable != null && variable.IsTypeDef)
					modifiers |= Modifiers.TypeDef;
				Property property = this as Property;
				if (property != null && property.IsWriteOnly)
					modifiers |= Modifiers.WriteOnly;
				Method method = this as Method;
				if (method != null && method.IsAsynchronous)
					modifiers |= Modifiers.Async;
				return new AccessSpecifiers((int)modifiers);
			}
			set { SetAccessSpecifiers(value); }
		}
		/// <summary>Replaces all the element's modifiers by those of <paramref name="specifiers"/> (none for null).</summary>
		public void SetAccessSpecifiers(AccessSpecifiers specifiers)
		{
			_Modifiers = specifiers == null ? Modifiers.None : (Modifiers)specifiers.Flags & ~(Modifiers.TypeDef | Modifiers.WriteOnly);
			BaseVariable variable = this as BaseVariable;
			if (variable != null)
				variable.IsTypeDef = specifiers != null && specifiers.IsTypeDef;
		}
		#endregion

		#region Name qualifier
		/// <summary>The qualifier of the element's name (IFoo in IFoo.Bar, Outer in C++ Outer::Inner), or null.</summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { SetNameQualifier(value); }
		}
		public virtual bool IsExplicitInterfaceMember { get { return _NameQualifier != null; } }
		public void SetNameQualifier(Expression qualifier)
		{
			if (_NameQualifier != null)
				RemoveDetailNode(_NameQualifier);
			_NameQualifier = qualifier;
			if (qualifier != null)
				AddDetailNode(qualifier);
		}
		#endregion

		#region Attributes
		/// <summary>The attribute sections, SetAttributes and Attributes are CodeElement's.</summary>
		IAttributeElementCollection IHasAttributes.Attributes { get { return Attributes; } }
		#endregion

		#region Type parameters
		/// <summary>The type parameter list (&lt;T, U&gt;), or null for a declaration that is not generic.</summary>
		public GenericModifier GenericModifier { get { return _GenericModifier; } }
		public void SetGenericModifier(GenericModifier modifier)
		{
			if (_GenericModifier != null)
				RemoveDetailNode(_GenericModifier);
			_GenericModifier = modifier;
			if (modifier != null)
				AddDetailNode(modifier);
		}
		public TypeParameterCollection TypeParameters
		{
			get { return _GenericModifier == null ? new TypeParameterCollection() : _GenericModifier.TypeParameters; }
		}
		public bool IsGeneric { get { return _GenericModifier != null && _GenericModifier.TypeParameters.Count > 0; } }
		public void AddTypeParameter(TypeParameter typeParameter)
		{
			if (_GenericModifier == null)
				SetGenericModifier(new GenericModifier());
			_GenericModifier.TypeParameters.Add(typeParameter);
		}
		#endregion

		#region Documentation
		/// <summary>
		/// The XML documentation comment written for the element, or null. The comment stands
		/// beside the element (before it in the parent); this is a link to it (SetDocComment), not a child.
		/// </summary>
		public override XmlDocComment DocComment { get { return LinkedDocComment; } }
		#endregion

		/// <summary>The same visibility (written or not) and the same modifiers.</summary>
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			AccessSpecifiedElement element = (AccessSpecifiedElement)other;
			return base.HasSameDataAs(other) && _Visibility == element._Visibility && _VisibilitySet == element._VisibilitySet
				&& _Modifiers == element._Modifiers;
		}

		#region Tree links
		/// <summary>For a clone made from <paramref name="source"/>, the clone's node standing where <paramref name="sourceNode"/> stands.</summary>
		protected T GetClonedReference<T>(LanguageElement source, T sourceNode) where T : LanguageElement
		{
			return GetClonedNode(source, sourceNode) as T;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AccessSpecifiedElement element = source as AccessSpecifiedElement;
			if (element != null)
			{
				_GenericModifier = GetClonedReference(element, element._GenericModifier);
				_NameQualifier = GetClonedReference(element, element._NameQualifier);
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _GenericModifier)
				_GenericModifier = newElement as GenericModifier;
			if (oldElement == _NameQualifier)
				_NameQualifier = newElement as Expression;
		}
		#endregion
	}

	/// <summary>The set of modifiers of an AccessSpecifiedElement, handed in whole by SetAccessSpecifiers.</summary>
	[Serializable]
	public partial class AccessSpecifiers
	{
		public AccessSpecifiers()
		{
		}
		internal AccessSpecifiers(int flags)
		{
			Flags = flags;
		}
		internal int Flags { get; set; }
		/// <summary>Sets or clears the modifier of the flag's name; a flag with no such modifier (Public) leaves the specifiers as they are.</summary>
		public void SetSpecifierValue(AccessSpecifiersFlags flag, bool value)
		{
			AccessSpecifiedElement.Modifiers modifier;
			if (!System.Enum.TryParse(flag.ToString(), out modifier))
				return;
			Flags = value ? Flags | (int)modifier : Flags & ~(int)modifier;
		}
		void Set(AccessSpecifiedElement.Modifiers modifier, bool value)
		{
			Flags = value ? Flags | (int)modifier : Flags & ~(int)modifier;
		}
		bool Has(AccessSpecifiedElement.Modifiers modifier)
		{
			return (Flags & (int)modifier) != 0;
		}
		public bool IsStatic { get { return Has(AccessSpecifiedElement.Modifiers.Static); } set { Set(AccessSpecifiedElement.Modifiers.Static, value); } }
		public bool IsAbstract { get { return Has(AccessSpecifiedElement.Modifiers.Abstract); } set { Set(AccessSpecifiedElement.Modifiers.Abstract, value); } }
		public bool IsVirtual { get { return Has(AccessSpecifiedElement.Modifiers.Virtual); } set { Set(AccessSpecifiedElement.Modifiers.Virtual, value); } }
		public bool IsOverride { get { return Has(AccessSpecifiedElement.Modifiers.Override); } set { Set(AccessSpecifiedElement.Modifiers.Override, value); } }
		public bool IsNew { get { return Has(AccessSpecifiedElement.Modifiers.New); } set { Set(AccessSpecifiedElement.Modifiers.New, value); } }
		public bool IsSealed { get { return Has(AccessSpecifiedElement.Modifiers.Sealed); } set { Set(AccessSpecifiedElement.Modifiers.Sealed, value); } }
		public bool IsExtern { get { return Has(AccessSpecifiedElement.Modifiers.Extern); } set { Set(AccessSpecifiedElement.Modifiers.Extern, value); } }
		public bool IsUnsafe { get { return Has(AccessSpecifiedElement.Modifiers.Unsafe); } set { Set(AccessSpecifiedElement.Modifiers.Unsafe, value); } }
		public bool IsVolatile { get { return Has(AccessSpecifiedElement.Modifiers.Volatile); } set { Set(AccessSpecifiedElement.Modifiers.Volatile, value); } }
		/// <summary>C++: both const and volatile.</summary>
		public bool IsConstVolatile { get { return IsConst && IsVolatile; } set { Set(AccessSpecifiedElement.Modifiers.Const | AccessSpecifiedElement.Modifiers.Volatile, value); } }
		public bool IsConst { get { return Has(AccessSpecifiedElement.Modifiers.Const); } set { Set(AccessSpecifiedElement.Modifiers.Const, value); } }
		public bool IsWithEvents { get { return Has(AccessSpecifiedElement.Modifiers.WithEvents); } }
		public bool IsAuto { get { return Has(AccessSpecifiedElement.Modifiers.Auto); } }
		public bool IsRegister { get { return Has(AccessSpecifiedElement.Modifiers.Register); } }
		public bool IsMutable { get { return Has(AccessSpecifiedElement.Modifiers.Mutable); } }
		public bool IsInline { get { return Has(AccessSpecifiedElement.Modifiers.Inline); } }
		public bool IsExplicit { get { return Has(AccessSpecifiedElement.Modifiers.Explicit); } }
		public bool IsFriend { get { return Has(AccessSpecifiedElement.Modifiers.Friend); } }
		public bool IsPureVirtual { get { return Has(AccessSpecifiedElement.Modifiers.PureVirtual); } }
		public bool IsDefault { get { return Has(AccessSpecifiedElement.Modifiers.Default); } set { Set(AccessSpecifiedElement.Modifiers.Default, value); } }
		public bool IsOverloads { get { return Has(AccessSpecifiedElement.Modifiers.Overloads); } set { Set(AccessSpecifiedElement.Modifiers.Overloads, value); } }
		public bool IsTypeDef { get { return Has(AccessSpecifiedElement.Modifiers.TypeDef); } }
		public bool IsWriteOnly { get { return Has(AccessSpecifiedElement.Modifiers.WriteOnly); } set { Set(AccessSpecifiedElement.Modifiers.WriteOnly, value); } }
		public bool IsAsynchronous { get { return Has(AccessSpecifiedElement.Modifiers.Async); } }
		public AccessSpecifiers Clone()
		{
			return new AccessSpecifiers(Flags);
		}
	}
}
