using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A type declaration. Its members (fields, methods, properties, events, nested types) are its
	/// nodes; its ancestors (base class, interfaces) are detail nodes.
	/// </summary>
	[Serializable]
	public partial class TypeDeclaration : AccessSpecifiedElement, ITypeElement
	{
		TypeReferenceExpression _PrimaryAncestorType;

		public TypeDeclaration()
		{
		}
		public TypeDeclaration(string name)
		{
			Name = name ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeDeclaration; } }
		public override bool IsTypeDeclaration { get { return true; } }
		/// <summary>True for a type declared inside another type.</summary>
		public override bool IsNestedType { get { return Parent is TypeDeclaration; } }
		/// <summary>C++: a type defined in a typedef (typedef struct {...} T;).</summary>
		public bool IsTypeDef { get; set; }
		/// <summary>Where the abstract and sealed keywords stand (C++/CLI's ref class X abstract sealed).</summary>
		public SourceRange AbstractRange { get; private set; }
		public SourceRange SealedRange { get; private set; }
		public void SetVirtualOverrideAbstractRange(Token token)
		{
			AbstractRange = token == null ? SourceRange.Empty : token.Range;
		}
		public void SetSealedRange(Token token)
		{
			SealedRange = token == null ? SourceRange.Empty : token.Range;
		}

		#region Ancestors
		/// <summary>The ancestor named first (a class's base class), or null.</summary>
		public TypeReferenceExpression PrimaryAncestorType
		{
			get { return _PrimaryAncestorType; }
			set
			{
				if (_PrimaryAncestorType != null)
					RemoveDetailNode(_PrimaryAncestorType);
				_PrimaryAncestorType = value;
				if (value != null)
					InsertDetailNode(0, value);
			}
		}
		/// <summary>The other ancestors (the interfaces), in order.</summary>
		public TypeReferenceExpressionCollection SecondaryAncestorTypes
		{
			get
			{
				TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] != _PrimaryAncestorType && IsAncestorNode(DetailNodes[i] as LanguageElement))
						result.Add(DetailNodes[i]);
				result.SetHolder(this);
				return result;
			}
		}
		/// <summary>True for a detail node that names an ancestor (the type references, in a type declaration).</summary>
		protected virtual bool IsAncestorNode(LanguageElement node)
		{
			return node is TypeReferenceExpression;
		}
		public void AddSecondaryAncestorType(TypeReferenceExpression type)
		{
			AddDetailNode(type);
		}
		/// <summary>
		/// True when one of the type's ancestors names the type (by its full name, or by its last
		/// name part as written), or descends from it in turn.
		/// </summary>
		public bool DescendsFrom(string fullTypeName)
		{
			return DescendsFrom(fullTypeName, null, new List<ITypeElement>());
		}
		bool DescendsFrom(string fullTypeName, ISourceTreeResolver resolver, List<ITypeElement> visited)
		{
			if (string.IsNullOrEmpty(fullTypeName) || visited.Contains(this))
				return false;
			visited.Add(this);
			int dot = fullTypeName.LastIndexOf('.');
			string shortName = dot < 0 ? fullTypeName : fullTypeName.Substring(dot + 1);
			foreach (LanguageElement ancestor in AncestorNodes())
				if (ancestor.Name == fullTypeName || ancestor.Name == shortName)
					return true;
			foreach (ITypeElement baseType in GetBaseTypes(resolver))
			{
				if (baseType.FullName == fullTypeName)
					return true;
				TypeDeclaration declaration = baseType as TypeDeclaration;
				if (declaration != null ? declaration.DescendsFrom(fullTypeName, resolver, visited) : baseType.DescendsFrom(fullTypeName))
					return true;
			}
			return false;
		}
		/// <summary>The ancestor references, primary first.</summary>
		List<LanguageElement> AncestorNodes()
		{
			List<LanguageElement> result = new List<LanguageElement>();
			if (_PrimaryAncestorType != null)
				result.Add(_PrimaryAncestorType);
			foreach (LanguageElement ancestor in SecondaryAncestorTypes)
				result.Add(ancestor);
			return result;
		}
		public ITypeElement GetBaseType()
		{
			return GetBaseType(null);
		}
		/// <summary>The declaration of the primary ancestor, unless that is an interface.</summary>
		public ITypeElement GetBaseType(ISourceTreeResolver resolver)
		{
			if (_PrimaryAncestorType == null)
				return null;
			ITypeElement result = ResolveAncestor(_PrimaryAncestorType, resolver);
			return result is IInterfaceElement ? null : result;
		}
		public ITypeElement[] GetBaseTypes()
		{
			return GetBaseTypes(null);
		}
		/// <summary>The declarations of the ancestors that can be found, primary first.</summary>
		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
		{
			List<ITypeElement> result = new List<ITypeElement>();
			foreach (LanguageElement ancestor in AncestorNodes())
			{
				ITypeElement type = ResolveAncestor(ancestor, resolver);
				if (type != null && type != this)
					result.Add(type);
			}
			return result.ToArray();
		}
		/// <summary>
		/// The declaration an ancestor reference names: through the resolver when one is given,
		/// else the type declared in the same tree whose full name, or else whose name, is the one written, else the
		/// declaration the reference resolves to (a type of another file).
		/// </summary>
		ITypeElement ResolveAncestor(LanguageElement ancestor, ISourceTreeResolver resolver)
		{
			string name = ancestor.ToString();
			if (resolver != null)
				return resolver.ResolveType(this, name) as ITypeElement;
			LanguageElement root = this;
			while (root.Parent != null)
				root = root.Parent;
			ITypeElement byName = null;
			foreach (TypeDeclaration type in new ElementEnumerable(root, typeof(TypeDeclaration), true))
			{
				if (type.FullName == name)
					return type;
				if (byName == null && type.Name == name)
					byName = type;
			}
			return byName ?? ancestor.GetDeclaration() as ITypeElement;
		}
		/// <summary>True when this is the type with that full name or descends from it, as Is(ITypeElement).</summary>
		public bool Is(string fullTypeName)
		{
			return !string.IsNullOrEmpty(fullTypeName) && (FullName == fullTypeName || RootNamespaceFullName == fullTypeName || DescendsFrom(fullTypeName));
		}
		public bool Is(ITypeElement type)
		{
			return type != null && (Is(type.FullName) || DescendsFrom(type.FullName));
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return Is(fullTypeName) || DescendsFrom(resolver, fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		public bool DescendsFrom(ITypeElement type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
		{
			return DescendsFrom(fullTypeName, resolver, new List<ITypeElement>());
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && DescendsFrom(resolver, type.FullName);
		}

		#endregion

		#region Members
		/// <summary>The members and nested types, in order.</summary>
		public DeclarationElementCollection Members
		{
			get
			{
				DeclarationElementCollection result = new DeclarationElementCollection();
				for (int i = 0; i < NodeCount; i++)
				{
					LanguageElement node = Nodes[i] as LanguageElement;
					if (node is IMemberElement && (node.IsMember || node.IsTypeDeclaration))
						result.Add(node);
				}
				return result;
			}
		}
		public IEnumerable AllMembers { get { return Members; } }
		public IEnumerable AllMethods { get { return new ElementEnumerable(this, typeof(Method)); } }
		public IEnumerable AllProperties { get { return new ElementEnumerable(this, typeof(Property)); } }
		public IEnumerable AllEvents { get { return new ElementEnumerable(this, typeof(Event)); } }
		/// <summary>The fields (variables and constants declared in the type).</summary>
		public IEnumerable AllFields { get { return new ElementEnumerable(this, typeof(BaseVariable)); } }

		/// <summary>The first member or nested type with this name, or null.</summary>
		public Member FindMember(string name)
		{
			IMemberElement member = FindMemberElement(name);
			return member as Member;
		}
		IMemberElement FindMemberElement(string name)
		{
			DeclarationElementCollection members = Members;
			for (int i = 0; i < members.Count; i++)
				if (members[i].Name == name)
					return (IMemberElement)members[i];
			return null;
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return FindMember(name, null, searchInAncestors);
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return FindMember(name, filter, searchInAncestors, new List<ITypeElement>());
		}
		IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors, List<ITypeElement> visited)
		{
			visited.Add(this);
			DeclarationElementCollection members = Members;
			for (int i = 0; i < members.Count; i++)
				if (members[i].Name == name && (filter == null || filter.Apply(members[i])))
					return (IMemberElement)members[i];
			if (!searchInAncestors)
				return null;
			foreach (ITypeElement baseType in GetBaseTypes())
			{
				if (visited.Contains(baseType))
					continue;
				TypeDeclaration declaration = baseType as TypeDeclaration;
				IMemberElement result = declaration != null ? declaration.FindMember(name, filter, true, visited) : baseType.FindMember(name, filter, true);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>The members and nested types with this name (all overloads).</summary>
		public DeclarationElementCollection FindMembers(string name)
		{
			DeclarationElementCollection result = new DeclarationElementCollection();
			DeclarationElementCollection members = Members;
			for (int i = 0; i < members.Count; i++)
				if (members[i].Name == name)
					result.Add(members[i]);
			return result;
		}
		#endregion

		#region Tree links
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeDeclaration type = source as TypeDeclaration;
			if (type != null)
				_PrimaryAncestorType = GetClonedReference(type, type._PrimaryAncestorType);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _PrimaryAncestorType)
				_PrimaryAncestorType = newElement as TypeReferenceExpression;
		}
		#endregion

		#region ITypeElement
		ITypeReferenceExpression ITypeElement.PrimaryAncestor { get { return _PrimaryAncestorType; } }
		ITypeReferenceExpressionCollection ITypeElement.SecondaryAncestors { get { return SecondaryAncestorTypes; } }
		IMemberElementCollection ITypeElement.Members { get { return Members; } }
		bool ITypeElement.IsTypeParameter { get { return false; } }
		IMemberElement ITypeElement.FindMember(string name) { return FindMemberElement(name); }
		IMemberElementCollection ITypeElement.FindMembers(string name) { return FindMembers(name); }
		ITypeParameterCollection IGenericElement.TypeParameters { get { return TypeParameters; } }
		IGenericElement IGenericElement.GenericTemplate { get { return null; } }
		bool IGenericElement.IsActivatedGeneric { get { return false; } }
		bool IMemberElement.IsExplicitInterfaceMember { get { return false; } }
		IExpressionCollection IMemberElement.Implements { get { return new ExpressionCollection(); } }
		IExpression IMemberElement.NameQualifier { get { return null; } }
		#endregion
	}

	[Serializable]
	public class Class : TypeDeclaration, IClassElement
	{
		public Class()
		{
		}
		public Class(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Class; } }

		string _AncestorName;
		bool _AncestorNameSet;
		System.Collections.Specialized.StringCollection _Implements;
		/// <summary>The names of the interfaces the class implements, as text (beside the ancestor type references).</summary>
		public System.Collections.Specialized.StringCollection Implements
		{
			get
			{
				if (_Implements == null)
					_Implements = new System.Collections.Specialized.StringCollection();
				return _Implements;
			}
		}
		/// <summary>The base class's name: the one set, else the primary ancestor as written (null when there is none).</summary>
		public string AncestorName
		{
			get
			{
				if (_AncestorNameSet)
					return _AncestorName;
				return PrimaryAncestorType == null ? null : PrimaryAncestorType.ToString();
			}
			set
			{
				_AncestorName = value;
				_AncestorNameSet = true;
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Class source2 = source as Class;
			_Implements = null;
			if (source2 != null && source2._Implements != null)
				foreach (string name in source2._Implements)
					Implements.Add(name);
		}
	}

	[Serializable]
	public class Struct : TypeDeclaration, IStructElement
	{
		public Struct()
		{
		}
		public Struct(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
	}

	[Serializable]
	public class Interface : TypeDeclaration, IInterfaceElement
	{
		public Interface()
		{
		}
		public Interface(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Interface; } }
	}

	/// <summary>An enumeration; its items (EnumElement) are its nodes.</summary>
	[Serializable]
	public class Enumeration : TypeDeclaration, IEnumerationElement
	{
		string _UnderlyingType = string.Empty;

		public Enumeration()
		{
		}
		public Enumeration(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Enumeration; } }

		/// <summary>The underlying type as written (enum E : byte), or empty.</summary>
		public string UnderlyingType { get { return _UnderlyingType; } set { _UnderlyingType = value ?? string.Empty; } }
		public SourceRange UnderlyingTypeRange { get; set; }
		/// <summary>C++11's scoped enum (enum class E).</summary>
		public bool IsEnumClass { get; set; }
	}

	/// <summary>A delegate type: a return type (MemberTypeReference) and parameters, both detail nodes.</summary>
	[Serializable]
	public class DelegateDefinition : TypeDeclaration, IDelegateElement, IHasParameters
	{
		TypeReferenceExpression _MemberTypeReference;

		public DelegateDefinition()
		{
		}
		public DelegateDefinition(string name)
			: base(name)
		{
		}
		public DelegateDefinition(string type, string name)
			: base(name)
		{
			MemberType = type;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }

		/// <summary>A delegate's type references are its return type and parameter types, not ancestors.</summary>
		protected override bool IsAncestorNode(LanguageElement node)
		{
			return false;
		}

		public TypeReferenceExpression MemberTypeReference { get { return _MemberTypeReference; } set { SetMemberTypeReference(value); } }
		public void SetMemberTypeReference(TypeReferenceExpression type)
		{
			if (_MemberTypeReference != null)
				RemoveDetailNode(_MemberTypeReference);
			_MemberTypeReference = type;
			if (type != null)
				AddDetailNode(type);
		}
		public string MemberType
		{
			get { return SignatureBuilder.TypeText(_MemberTypeReference); }
			set { SetMemberTypeReference(string.IsNullOrEmpty(value) ? null : new TypeReferenceExpression(value)); }
		}

		public LanguageElementCollection Parameters { get { return ParameterList.Of(this); } }
		public int ParameterCount { get { return ParameterList.CountOf(this); } }
		public void AddParameter(Param parameter)
		{
			AddDetailNode(parameter);
		}
		public void AddParameters(NodeList parameters)
		{
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
				AddParameter(parameters[i] as Param);
		}

		IParameterElementCollection IWithParameters.Parameters { get { return ParameterList.Of(this); } }
		ITypeReferenceExpression IHasType.Type { get { return _MemberTypeReference; } }

		/// <summary>
		/// The methods the compiler declares for the delegate, as prototypes whose parent is the
		/// delegate: Invoke (the delegate's signature), BeginInvoke (its parameters, then
		/// AsyncCallback callback and object @object, returning IAsyncResult) and EndInvoke (its
		/// ref and out parameters, then IAsyncResult result, returning the delegate's type).
		/// </summary>
		public IElementCollection DelegateMethods
		{
			get
			{
				IElementCollection result = new IElementCollection();
				MethodPrototype invoke = CreateDelegateMethod("Invoke", MemberType);
				MethodPrototype beginInvoke = CreateDelegateMethod("BeginInvoke", "System.IAsyncResult");
				MethodPrototype endInvoke = CreateDelegateMethod("EndInvoke", MemberType);
				foreach (Param parameter in Parameters)
				{
					invoke.AddParameter((Param)parameter.Clone());
					beginInvoke.AddParameter((Param)parameter.Clone());
					if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
						endInvoke.AddParameter((Param)parameter.Clone());
				}
				beginInvoke.AddParameter(new Param("System.AsyncCallback", "callback"));
				beginInvoke.AddParameter(new Param("System.Object", "object"));
				endInvoke.AddParameter(new Param("System.IAsyncResult", "result"));
				result.Add(invoke);
				result.Add(beginInvoke);
				result.Add(endInvoke);
				return result;
			}
		}
		MethodPrototype CreateDelegateMethod(string name, string type)
		{
			MethodPrototype result = new MethodPrototype();
			result.Name = name;
			result.MemberType = type;
			result.MethodType = string.IsNullOrEmpty(type) || type == "void" || type == "System.Void" ? MethodTypeEnum.Void : MethodTypeEnum.Function;
			result.Visibility = MemberVisibility.Public;
			result.IsVirtual = true;
			result.SetParent(this);
			return result;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			DelegateDefinition definition = source as DelegateDefinition;
			if (definition != null)
				_MemberTypeReference = GetClonedReference(definition, definition._MemberTypeReference);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _MemberTypeReference)
				_MemberTypeReference = newElement as TypeReferenceExpression;
		}
	}
}
