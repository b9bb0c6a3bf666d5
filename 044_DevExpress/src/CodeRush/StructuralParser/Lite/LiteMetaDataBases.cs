using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Base of the expressions read from metadata (attribute arguments, constant values, type references).</summary>
	[Serializable]
	abstract class LiteMetaDataExpression : LiteMetaDataElement, IExpression
	{
		protected LiteMetaDataExpression()
		{
		}

		public abstract IElement Resolve(ISourceTreeResolver resolver);
		/// <summary>Metadata holds no statements.</summary>
		public bool IsStatement { get { return false; } }
	}

	/// <summary>
	/// Base of the type references read from metadata. A qualified reference keeps its qualifier
	/// (the declaring type or namespace) as BaseType; an array or pointer reference keeps the type
	/// it is made of there.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataTypeReferenceExpression : LiteMetaDataExpression, ITypeReferenceExpression, IHasTypeAssemblyCookie, ITypeReferenceExpressionModifier
	{
		[NonSerialized]
		int _TypeAssemblyCookie;

		/// <summary>A reference that stands for this one and resolves where this one is written.</summary>
		public ITypeReferenceExpression CreateResolvePoint()
		{
			return new LiteTypeReferenceExpressionWrapper(this);
		}

		protected LiteMetaDataTypeReferenceExpression()
		{
		}

		/// <summary>The cookie of the assembly model the referenced type comes from (set on array types), so that the resolving cache tells same-named types of different assemblies apart; 0 when unknown.</summary>
		public int TypeAssemblyCookie
		{
			get { return _TypeAssemblyCookie; }
			set { _TypeAssemblyCookie = value; }
		}

		public abstract void AddTypeArgument(ITypeReferenceExpression argument);

		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric)
				return false;
			foreach (ITypeReferenceExpression argument in TypeArguments)
				if (argument != null && argument.UsesTypeParameters(generic))
					return true;
			if (HasElementType && BaseType != null)
				return BaseType.UsesTypeParameters(generic);
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		/// <summary>True when the type is written with that full name, or resolves to the type with it.</summary>
		public bool Is(string fullTypeName)
		{
			if (string.IsNullOrEmpty(fullTypeName))
				return false;
			if (!HasElementType && !IsGeneric && FullSignature == fullTypeName)
				return true;
			return ParserServices.HasSourceTreeResolver && Is(ParserServices.SourceTreeResolver, fullTypeName);
		}
		public bool Is(Type type)
		{
			return type != null && Is(type.FullName);
		}
		public bool Is(ITypeElement type)
		{
			return type != null && Is(type.FullName);
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			if (resolver == null || string.IsNullOrEmpty(fullTypeName))
				return false;
			ITypeElement type = resolver.Resolve((ITypeReferenceExpression)this) as ITypeElement;
			return type != null && type.Is(fullTypeName);
		}
		/// <summary>True when the type is a type parameter of <paramref name="generic"/> itself (T, not T[] or List&lt;T&gt;).</summary>
		public bool IsTypeParameter(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric || HasElementType || IsGeneric || Source != null)
				return false;
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}
		/// <summary>The type an array, pointer or reference type is made of; the type itself for other types.</summary>
		public ITypeReferenceExpression GetElementType()
		{
			return HasElementType ? BaseType : this;
		}
		/// <summary>A new array type of a copy of this type, with the given rank.</summary>
		public ITypeReferenceExpression CreateArrayReference(int rank)
		{
			return new LiteMetaDataArrayTypeReferenceExpression(Clone() as LiteMetaDataTypeReferenceExpression, (ushort)rank);
		}
		public override string ToString()
		{
			return FullSignature;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.TypeReferenceExpression; } }
		public virtual ITypeReferenceExpression BaseType { get { return null; } }
		public bool HasElementType { get { return IsArrayType || IsPointerType || IsReferenceType; } }
		public virtual TypeReferenceType TypeReferenceType { get { return TypeReferenceType.Normal; } }
		public virtual bool IsArrayType { get { return false; } }
		public virtual int Rank { get { return 0; } }
		public virtual bool IsPointerType { get { return false; } }
		public virtual bool IsReferenceType { get { return false; } }
		public bool IsNullable { get { return TypeReferenceType == TypeReferenceType.Nullable; } }
		public bool IsManaged { get { return TypeReferenceType == TypeReferenceType.Managed; } }
		public bool IsVolatile { get { return false; } }
		public bool IsConst { get { return false; } }
		public virtual bool IsDynamic { get { return TypeReferenceType == TypeReferenceType.Dynamic; } }
		public virtual ITypeReferenceExpressionCollection TypeArguments { get { return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; } }
		public bool IsGeneric { get { return TypeArguments.Count > 0; } }
		public int TypeArity { get { return TypeArguments.Count; } }
		/// <summary>The qualifier of a qualified reference (its BaseType); null for array and pointer types.</summary>
		public IExpression Source { get { return HasElementType ? null : BaseType; } }
		public IExpression NameQualifier { get { return null; } }
		public bool IsMulOperator { get { return false; } }
		/// <summary>The dotted name: the qualifier's signature, a dot and the name (System.Collections.ArrayList).</summary>
		public string FullSignature
		{
			get
			{
				ITypeReferenceExpression qualifier = Source as ITypeReferenceExpression;
				if (qualifier == null)
					return HasElementType && BaseType != null ? BaseType.FullSignature : Name;
				string left = qualifier.FullSignature;
				if (string.IsNullOrEmpty(left))
					return Name;
				return left + "." + Name;
			}
		}
	}

	/// <summary>
	/// Base of the types read from metadata. Members of a type registered with the assembly
	/// model's members manager can be released: they are written to the assembly's cache first
	/// and read back through the manager when next needed.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataTypeElement : LiteMetaDataMemberElement, ITypeElement, ITypeElementModifier, ICachedMemberType
	{
		ITypeReferenceExpression _PrimaryAncestor;
		LiteTypeReferenceExpressionCollection _SecondaryAncestorList;
		LiteTypeParameterCollection _TypeParameterList;
		LiteMemberElementCollection _MemberList;
		[NonSerialized]
		TypeMembersManager _MembersManager;
		[NonSerialized]
		bool _MembersAreReleased;
		[NonSerialized]
		bool _LoadMembersOnDemand;

		protected LiteMetaDataTypeElement()
		{
		}
		protected LiteMetaDataTypeElement(string name)
			: base(name)
		{
		}

		#region Members loading
		/// <summary>A thread that reads the members while another loads them waits until they are set.</summary>
		void LoadMembersIfNeeded()
		{
			lock (this)
			{
				if (!_MembersAreReleased)
					return;
				_MembersAreReleased = false;
				if (_MembersManager != null)
					_MembersManager.LoadMembers(this);
			}
		}
		LiteMemberElementCollection MemberList
		{
			get
			{
				LoadMembersIfNeeded();
				if (_MemberList == null)
					_MemberList = new LiteMemberElementCollection();
				return _MemberList;
			}
		}
		#endregion

		#region LiteElement overrides
		static void SetChildParent(object child, IElement parent)
		{
			IElementModifier modifier = child as IElementModifier;
			if (modifier != null)
				modifier.SetParent(parent);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_PrimaryAncestor != null)
				visitor.Visit(_PrimaryAncestor);
			if (_SecondaryAncestorList != null)
				LiteModelUtils.VisitNodeList(_SecondaryAncestorList, visitor);
			if (_TypeParameterList != null)
				LiteModelUtils.VisitNodeList(_TypeParameterList, visitor);
			LoadMembersIfNeeded();
			if (_MemberList != null)
				LiteModelUtils.VisitNodeList(_MemberList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>While the assembly model collects its types (LoadMembersOnDemand), released members are not read back.</summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_PrimaryAncestor != null)
				yield return _PrimaryAncestor;
			if (_SecondaryAncestorList != null)
				foreach (IElement ancestor in _SecondaryAncestorList)
					yield return ancestor;
			if (_TypeParameterList != null)
				foreach (IElement parameter in _TypeParameterList)
					yield return parameter;
			if (!_LoadMembersOnDemand)
				LoadMembersIfNeeded();
			if (_MemberList != null)
				foreach (IElement member in _MemberList)
					yield return member;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataTypeElement type = source as LiteMetaDataTypeElement;
			if (type == null)
				return;
			if (type._PrimaryAncestor != null)
				SetPrimaryAncestor(type._PrimaryAncestor.Clone(options) as ITypeReferenceExpression);
			if (type._SecondaryAncestorList != null)
			{
				_SecondaryAncestorList = type._SecondaryAncestorList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				foreach (object ancestor in _SecondaryAncestorList)
					SetChildParent(ancestor, this);
			}
			if (type._TypeParameterList != null)
			{
				_TypeParameterList = type._TypeParameterList.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParameterList);
			}
			type.LoadMembersIfNeeded();
			if (type._MemberList != null)
			{
				_MemberList = type._MemberList.DeepClone(options) as LiteMemberElementCollection;
				SetParent(_MemberList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _PrimaryAncestor)
				SetPrimaryAncestor(newElement as ITypeReferenceExpression);
			else if (LiteElementHelper.Contains(_SecondaryAncestorList, oldElement))
				LiteElementHelper.Replace(_SecondaryAncestorList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_TypeParameterList, oldElement))
				LiteElementHelper.Replace(_TypeParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(MemberList, oldElement))
				LiteElementHelper.Replace(_MemberList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>Order: member data, primary ancestor, secondary ancestors, type parameters, members.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _PrimaryAncestor as LiteMetaDataElement);
			LiteElement.Write(writer, _SecondaryAncestorList);
			LiteElement.Write(writer, _TypeParameterList);
			LoadMembersIfNeeded();
			LiteElement.Write(writer, _MemberList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetPrimaryAncestor(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
			ReadElements(ref _SecondaryAncestorList, reader);
			if (_SecondaryAncestorList != null)
				foreach (object ancestor in _SecondaryAncestorList)
					SetChildParent(ancestor, this);
			ReadElements(ref _TypeParameterList, reader);
			ReadElements(ref _MemberList, reader);
		}
		#endregion

		#region Building
		public void SetPrimaryAncestor(ITypeReferenceExpression ancestor)
		{
			_PrimaryAncestor = ancestor;
			SetChildParent(_PrimaryAncestor, this);
		}
		public void AddSecondaryAncestor(ITypeReferenceExpression ancestor)
		{
			if (ancestor == null)
				return;
			if (_SecondaryAncestorList == null)
				_SecondaryAncestorList = new LiteTypeReferenceExpressionCollection();
			_SecondaryAncestorList.Add(ancestor);
			SetChildParent(ancestor, this);
		}
		public void AddTypeParameter(ITypeParameter parameter)
		{
			if (parameter == null)
				return;
			if (_TypeParameterList == null)
				_TypeParameterList = new LiteTypeParameterCollection();
			_TypeParameterList.Add(parameter);
			SetChildParent(parameter, this);
		}
		public void AddMember(LiteMetaDataMemberElement member)
		{
			if (member == null)
				return;
			LiteElementHelper.AddElement(this, MemberList, member);
		}
		public void RegisterManager(TypeMembersManager manager)
		{
			_MembersManager = manager;
		}
		#endregion

		#region ICachedMemberType
		public bool CanReleaseMembers()
		{
			return _MembersManager != null && !_MembersAreReleased && _MemberList != null && _MemberList.Count > 0
				&& AssemblyModel is MetaDataAssemblyModel;
		}
		/// <summary>The members are written to the assembly's cache before they are dropped, so that the manager can read them back.</summary>
		public void ReleaseMembers()
		{
			lock (this)
			{
				if (_MembersAreReleased)
					return;
				MetaDataAssemblyModel model = AssemblyModel as MetaDataAssemblyModel;
				if (model == null)
					return;
				model.WriteMembers(this, _MemberList);
				if (_MemberList != null)
					foreach (object member in _MemberList)
						SetChildParent(member, null);
				_MemberList = null;
				_MembersAreReleased = true;
			}
		}
		public void SetMembers(IElementCollection members)
		{
			lock (this)
			{
				_MembersAreReleased = false;
				_MemberList = null;
				if (members == null)
					return;
				foreach (IElement member in members)
					AddMember(member as LiteMetaDataMemberElement);
			}
		}
		/// <summary>Metadata has no source ranges.</summary>
		public ITextRangeCollection GetRangesInFile(string fileName)
		{
			return EmptyLiteElements.EmptyTextRangeCollection;
		}
		public List<string> GetFiles()
		{
			return new List<string>();
		}
		public bool MembersAreReleased
		{
			get { lock (this) return _MembersAreReleased; }
		}
		public bool MembersAreReleasedWithoutLock { get { return _MembersAreReleased; } }
		public TypeMembersManager MembersManager { get { return _MembersManager; } }
		/// <summary>Set by the assembly model while it collects its types: reading the children then does not load released members.</summary>
		public bool LoadMembersOnDemand
		{
			get { return _LoadMembersOnDemand; }
			set { _LoadMembersOnDemand = value; }
		}
		#endregion

		#region ITypeElement
		public IMemberElement FindMember(string name)
		{
			foreach (object item in MemberList)
			{
				IMemberElement member = item as IMemberElement;
				if (member != null && member.Name == name)
					return member;
			}
			return null;
		}
		public IMemberElementCollection FindMembers(string name)
		{
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			foreach (object item in MemberList)
			{
				IMemberElement member = item as IMemberElement;
				if (member != null && (member.Name == name || LiteModelUtils.GetSignaturePart(member, true, false) == name))
					result.Add(member);
			}
			return result;
		}
		/// <summary>True when this is the type with that full name or descends from it, as a source type's.</summary>
		public override bool Is(string fullTypeName)
		{
			return !string.IsNullOrEmpty(fullTypeName) && (FullName == fullTypeName || DescendsFrom(fullTypeName));
		}
		public bool DescendsFrom(string fullTypeName)
		{
			return DescendsFrom(fullTypeName, new List<ITypeElement>());
		}
		bool DescendsFrom(string fullTypeName, List<ITypeElement> visited)
		{
			if (string.IsNullOrEmpty(fullTypeName) || visited.Contains(this))
				return false;
			visited.Add(this);
			foreach (ITypeReferenceExpression ancestor in AncestorReferences())
				if (ancestor.FullSignature == fullTypeName)
					return true;
			foreach (ITypeElement baseType in GetBaseTypes(null))
			{
				if (baseType.FullName == fullTypeName)
					return true;
				LiteMetaDataTypeElement metaType = baseType as LiteMetaDataTypeElement;
				if (metaType != null ? metaType.DescendsFrom(fullTypeName, visited) : baseType.DescendsFrom(fullTypeName))
					return true;
			}
			return false;
		}
		public bool DescendsFrom(ITypeElement type)
		{
			return type != null && DescendsFrom(type.FullName);
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && LiteTypeElement.DescendsFrom(resolver, this, type.FullName);
		}
		public override bool Is(ITypeElement type)
		{
			return type != null && (Is(type.FullName) || DescendsFrom(type.FullName));
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return Is(fullTypeName) || LiteTypeElement.DescendsFrom(resolver, this, fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return LiteTypeElement.FindMember(this, name, null, searchInAncestors, new List<ITypeElement>());
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return LiteTypeElement.FindMember(this, name, filter, searchInAncestors, new List<ITypeElement>());
		}
		List<ITypeReferenceExpression> AncestorReferences()
		{
			List<ITypeReferenceExpression> result = new List<ITypeReferenceExpression>();
			if (_PrimaryAncestor != null)
				result.Add(_PrimaryAncestor);
			if (_SecondaryAncestorList != null)
				foreach (ITypeReferenceExpression ancestor in _SecondaryAncestorList)
					result.Add(ancestor);
			return result;
		}
		/// <summary>The type an ancestor reference names: in this type's assembly model, else through the resolver or the source model service.</summary>
		ITypeElement ResolveAncestor(ITypeReferenceExpression ancestor, ISourceTreeResolver resolver)
		{
			IAssemblyModel model = AssemblyModel;
			AssemblyModelBase modelBase = model as AssemblyModelBase;
			if (modelBase != null)
			{
				ITypeElement inModel = modelBase.FindElementByFullName(ancestor.FullSignature, true) as ITypeElement;
				if (inModel != null)
					return inModel;
			}
			if (resolver != null)
				return resolver.GetDeclaration(ancestor) as ITypeElement;
			return ancestor.GetDeclaration() as ITypeElement;
		}
		public ITypeElement GetBaseType()
		{
			return GetBaseType(null);
		}
		public ITypeElement GetBaseType(ISourceTreeResolver resolver)
		{
			if (_PrimaryAncestor == null)
				return null;
			ITypeElement result = ResolveAncestor(_PrimaryAncestor, resolver);
			return result is IInterfaceElement ? null : result;
		}
		public ITypeElement[] GetBaseTypes()
		{
			return GetBaseTypes(null);
		}
		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
		{
			List<ITypeElement> result = new List<ITypeElement>();
			foreach (ITypeReferenceExpression ancestor in AncestorReferences())
			{
				ITypeElement type = ResolveAncestor(ancestor, resolver);
				if (type != null && type != this)
					result.Add(type);
			}
			return result.ToArray();
		}

		public ITypeReferenceExpression PrimaryAncestor { get { return _PrimaryAncestor; } }
		public ITypeReferenceExpressionCollection SecondaryAncestors
		{
			get { return _SecondaryAncestorList == null ? EmptyLiteElements.EmptyITypeReferenceExpressionCollection : _SecondaryAncestorList; }
		}
		public IMemberElementCollection Members
		{
			get
			{
				if (_MembersManager != null)
					_MembersManager.UpdatePriority(this);
				LoadMembersIfNeeded();
				return _MemberList == null ? EmptyLiteElements.EmptyIMemberElementCollection : _MemberList;
			}
		}
		public virtual bool IsTypeParameter { get { return false; } }
		public ITypeParameterCollection TypeParameters
		{
			get { return _TypeParameterList == null ? new LiteTypeParameterCollection() : _TypeParameterList; }
		}
		public bool IsGeneric { get { return _TypeParameterList != null && _TypeParameterList.Count > 0; } }
		public IGenericElement GenericTemplate { get { return null; } }
		public bool IsActivatedGeneric { get { return false; } }
		public override bool IsTypeDeclaration { get { return true; } }
		#endregion

		#region ITypeElementModifier
		void IGenericElementModifier.AddTypeParameter(ITypeParameter typeParameter)
		{
			AddTypeParameter(typeParameter);
		}
		void ITypeElementModifier.AddMember(IMemberElement member)
		{
			AddMember(member as LiteMetaDataMemberElement);
		}
		#endregion
	}

	/// <summary>
	/// Base of the methods read from metadata (procedure, function, constructor, destructor,
	/// finalizer): parameters, type parameters and the operator and extension flags. The
	/// function subclasses keep the return type.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataMethodElement : LiteMetaDataMemberElement, IMethodElement, IMethodElementModifier
	{
		LiteParameterElementCollection _ParameterList;
		LiteTypeParameterCollection _TypeParameterList;
		bool _IsExtension;
		bool _IsClassOperator;
		bool _IsImplicitCast;
		bool _IsExplicitCast;

		protected LiteMetaDataMethodElement()
		{
		}
		protected LiteMetaDataMethodElement(string name)
			: base(name)
		{
		}

		#region LiteElement overrides
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_TypeParameterList != null)
				LiteModelUtils.VisitNodeList(_TypeParameterList, visitor);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_TypeParameterList != null)
				foreach (IElement parameter in _TypeParameterList)
					yield return parameter;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataMethodElement method = source as LiteMetaDataMethodElement;
			if (method == null)
				return;
			if (method._ParameterList != null)
			{
				_ParameterList = method._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
			if (method._TypeParameterList != null)
			{
				_TypeParameterList = method._TypeParameterList.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParameterList);
			}
			_IsExtension = method._IsExtension;
			_IsClassOperator = method._IsClassOperator;
			_IsImplicitCast = method._IsImplicitCast;
			_IsExplicitCast = method._IsExplicitCast;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_TypeParameterList, oldElement))
				LiteElementHelper.Replace(_TypeParameterList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>Order: member data, parameters, type parameters, then the extension and operator flags.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParameterList);
			LiteElement.Write(writer, _TypeParameterList);
			writer.Write(_IsExtension);
			writer.Write(_IsClassOperator);
			writer.Write(_IsImplicitCast);
			writer.Write(_IsExplicitCast);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ParameterList, reader);
			ReadElements(ref _TypeParameterList, reader);
			_IsExtension = reader.ReadBoolean();
			_IsClassOperator = reader.ReadBoolean();
			_IsImplicitCast = reader.ReadBoolean();
			_IsExplicitCast = reader.ReadBoolean();
		}
		#endregion

		#region Building
		public void SetExtension(bool isExtension)
		{
			_IsExtension = isExtension;
		}
		public void AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
		}
		public void AddTypeParameter(ITypeParameter parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_TypeParameterList == null)
				_TypeParameterList = new LiteTypeParameterCollection();
			LiteElementHelper.AddElement(this, _TypeParameterList, element);
		}
		#endregion

		#region IMethodElement
		public virtual MethodTypeEnum MethodType { get { return MethodTypeEnum.Void; } }
		public virtual bool IsConstructor { get { return false; } }
		public virtual bool IsDestructor { get { return false; } }
		public virtual ITypeReferenceExpression Type { get { return null; } set { } }
		/// <summary>Set from the metadata's Extension attribute.</summary>
		public bool IsExtensionMethod()
		{
			return _IsExtension;
		}
		public bool IsExtensionMethod(ISourceTreeResolver resolver)
		{
			return _IsExtension;
		}
		/// <summary>The parameters; setting replaces them (a value that is no lite parameter list clears them).</summary>
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
			set
			{
				_ParameterList = null;
				LiteParameterElementCollection parameters = value as LiteParameterElementCollection;
				if (parameters != null)
					foreach (object parameter in parameters)
						AddParameter(parameter as IParameterElement);
			}
		}
		public ITypeParameterCollection TypeParameters
		{
			get { return _TypeParameterList == null ? new LiteTypeParameterCollection() : _TypeParameterList; }
		}
		public bool IsGeneric { get { return _TypeParameterList != null && _TypeParameterList.Count > 0; } }
		public IGenericElement GenericTemplate { get { return null; } }
		public bool IsActivatedGeneric { get { return false; } }
		public bool IsClassOperator { get { return _IsClassOperator; } }
		public bool IsImplicitCast { get { return _IsImplicitCast; } }
		public bool IsExplicitCast { get { return _IsExplicitCast; } }
		/// <summary>Metadata does not say whether a method is async.</summary>
		public bool IsAsynchronous { get { return false; } }
		public bool IsMemberFunctionConst { get { return false; } }
		public bool IsWebMethod { get { return SourceModelUtils.IsWebMethod(this); } }
		/// <summary>Metadata holds no Handles clause.</summary>
		public IExpressionCollection HandlesExpressions { get { return EmptyLiteElements.EmptyIExpressionCollection; } }
		public IExpressionCollection ImplementsExpressions { get { return Implements; } }
		/// <summary>Metadata holds no implicit variable of a Visual Basic function.</summary>
		public bool HasImplicitVariable { get { return false; } }
		public IBaseVariable ImplicitVariable { get { return null; } }
		public bool IsInitializeComponent()
		{
			return LiteMethodElement.IsInitializeComponent(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public override int ImageIndex { get { return 29; } }
		#endregion

		#region IMethodElementModifier
		void IMethodElementModifier.SetIsClassOperator(bool isClassOperator)
		{
			_IsClassOperator = isClassOperator;
		}
		void IMethodElementModifier.SetIsImplicitCast(bool isImplicitCast)
		{
			_IsImplicitCast = isImplicitCast;
		}
		void IMethodElementModifier.SetIsExplicitCast(bool isExplicitCast)
		{
			_IsExplicitCast = isExplicitCast;
		}
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.InsertElement(this, _ParameterList, index, element);
		}
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParameterList, parameter as LiteElement);
		}
		#endregion
	}
}
