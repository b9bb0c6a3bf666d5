using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Base of the lite types (class, struct, interface, enumeration, module, delegate...): the
	/// ancestors, the type parameters and the members of a type declared in one or more files.
	/// The members of a type registered with a members manager can be released to the cache and
	/// are loaded back through the manager when they are next read.
	/// </summary>
	[Serializable]
	abstract class LiteTypeElement : LiteMemberElement, ITypeElement, ITypeElementModifier, ICachedMemberType
	{
		LiteTypeReferenceExpression _PrimaryAncestor;
		LiteTypeReferenceExpressionCollection _SecondaryAncestorList;
		LiteTypeParameterCollection _TypeParameterList;
		LiteMemberElementCollection _MemberList;
		[NonSerialized]
		TypeMembersManager _MembersManager;
		[NonSerialized]
		bool _MembersAreReleased;
		bool _IsTypeParameter;

		protected LiteTypeElement()
		{
		}
		protected LiteTypeElement(string name)
			: base(name)
		{
		}

		#region Members loading
		/// <summary>
		/// Reads released members back through the manager; without one they stay empty. A thread that
		/// reads the members while another loads them waits until they are set.
		/// </summary>
		void LoadMembersIfNeeded()
		{
			lock (this)
			{
				if (!_MembersAreReleased)
					return;
				_MembersAreReleased = false;
				if (_MembersManager == null)
					return;
				_MembersManager.LoadMembers(this);
			}
		}
		void NotifyMembersAccessed()
		{
			if (_MembersManager != null)
				_MembersManager.UpdatePriority(this);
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
		LiteTypeReferenceExpressionCollection SecondaryAncestorList
		{
			get
			{
				if (_SecondaryAncestorList == null)
					_SecondaryAncestorList = new LiteTypeReferenceExpressionCollection();
				return _SecondaryAncestorList;
			}
		}
		LiteTypeParameterCollection TypeParameterList
		{
			get
			{
				if (_TypeParameterList == null)
					_TypeParameterList = new LiteTypeParameterCollection();
				return _TypeParameterList;
			}
		}
		#endregion

		#region LiteElement overrides
		/// <summary>Ancestors and type parameters come before the members and the children of the member.</summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_PrimaryAncestor != null)
				visitor.Visit(_PrimaryAncestor);
			if (_SecondaryAncestorList != null)
				LiteModelUtils.VisitNodeList(_SecondaryAncestorList, visitor);
			if (_TypeParameterList != null)
				LiteModelUtils.VisitNodeList(_TypeParameterList, visitor);
			base.Accept(visitor);
			LoadMembersIfNeeded();
			if (_MemberList != null)
				LiteModelUtils.VisitNodeList(_MemberList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_PrimaryAncestor != null)
				yield return _PrimaryAncestor;
			if (_SecondaryAncestorList != null)
				foreach (IElement ancestor in _SecondaryAncestorList)
					yield return ancestor;
			if (_TypeParameterList != null)
				foreach (IElement parameter in _TypeParameterList)
					yield return parameter;
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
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
			LiteTypeElement type = source as LiteTypeElement;
			if (type == null)
				return;
			_IsTypeParameter = type._IsTypeParameter;
			if (type._PrimaryAncestor != null)
				SetPrimaryAncestor(type._PrimaryAncestor.Clone(options) as LiteTypeReferenceExpression);
			if (type._SecondaryAncestorList != null)
			{
				_SecondaryAncestorList = type._SecondaryAncestorList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_SecondaryAncestorList);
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
		public override void AddChild(LiteElement element)
		{
			LiteMemberElement member = element as LiteMemberElement;
			if (member != null)
				AddMember(member);
			else
				base.AddChild(element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _PrimaryAncestor)
				SetPrimaryAncestor(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_SecondaryAncestorList, oldElement))
				LiteElementHelper.Replace(_SecondaryAncestorList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_TypeParameterList, oldElement))
				LiteElementHelper.Replace(_TypeParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(MemberList, oldElement))
				LiteElementHelper.Replace(_MemberList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		static ProjectSourceModelCache GetSourceModelCache(ProjectElement project)
		{
			return project == null ? null : project.SourceModel as ProjectSourceModelCache;
		}
		/// <summary>
		/// Order: member data, primary ancestor, secondary ancestors, type parameters, then a flag
		/// and the members: inline, or (when the writer asks for separate member storage and has a
		/// project cache) as the names of the cache entries the project cache writes them to.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _PrimaryAncestor);
			LiteElement.Write(writer, _SecondaryAncestorList);
			LiteElement.Write(writer, _TypeParameterList);
			LoadMembersIfNeeded();
			LiteDataWriter dataWriter = writer as LiteDataWriter;
			ProjectSourceModelCache cache = dataWriter == null ? null : GetSourceModelCache(dataWriter.Project ?? Project as ProjectElement);
			bool separate = cache != null && dataWriter.Options != null && dataWriter.Options.UseSeparateMembersStorage;
			writer.Write(separate);
			if (separate)
				cache.WriteMembers(this, _MemberList ?? new LiteMemberElementCollection(), writer);
			else
				LiteElement.Write(writer, _MemberList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SourceFile file = FirstFile as SourceFile;
			SetPrimaryAncestor(LiteElement.Read(reader, file) as LiteTypeReferenceExpression);
			ReadElements(ref _SecondaryAncestorList, reader, file);
			ReadElements(ref _TypeParameterList, reader, file);
			bool separate = reader.ReadBoolean();
			if (!separate)
			{
				ReadElements(ref _MemberList, reader, file);
				return;
			}
			LiteDataReader dataReader = reader as LiteDataReader;
			ProjectSourceModelCache cache = dataReader == null ? null : GetSourceModelCache(dataReader.Project);
			NodeList members = null;
			if (cache != null)
				members = cache.ReadMembers(this, reader);
			else
			{
				// No project cache to read the entries from: the entry names are skipped so the
				// stream stays aligned, and the members are left to the members manager.
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
					reader.ReadString();
			}
			if (members == null)
			{
				_MembersAreReleased = true;
				return;
			}
			foreach (object member in members)
				AddMember(member as LiteMemberElement);
		}
		#endregion

		#region Building
		public void SetPrimaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_PrimaryAncestor = ancestor;
			if (_PrimaryAncestor != null)
				_PrimaryAncestor.SetParent(this);
		}
		public void AddSecondaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			if (ancestor == null)
				return;
			LiteElementHelper.AddElement(this, SecondaryAncestorList, ancestor);
		}
		public void AddTypeParameter(LiteTypeParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, TypeParameterList, parameter);
		}
		public void AddMember(LiteMemberElement member)
		{
			if (member == null)
				return;
			LiteElementHelper.AddElement(this, MemberList, member);
		}
		public void RemoveMember(LiteMemberElement member)
		{
			LiteElementHelper.RemoveElement(MemberList, member);
		}
		/// <summary>
		/// Adds the constraints another part of a partial type gives a type parameter to this
		/// part's parameter of the same name, where this part has none.
		/// </summary>
		public void AddParameterConstraints(ITypeParameter parameter)
		{
			if (parameter == null || _TypeParameterList == null || parameter.Constraints == null)
				return;
			LiteTypeParameterElement own = null;
			foreach (object item in _TypeParameterList)
			{
				LiteTypeParameterElement candidate = item as LiteTypeParameterElement;
				if (candidate != null && candidate.Name == parameter.Name)
				{
					own = candidate;
					break;
				}
			}
			if (own == null || own == parameter || own.Constraints.Count > 0)
				return;
			foreach (object constraint in parameter.Constraints)
			{
				LiteTypeParameterConstraintElement liteConstraint = constraint as LiteTypeParameterConstraintElement;
				if (liteConstraint != null)
					own.AddConstraint(liteConstraint.Clone() as LiteTypeParameterConstraintElement);
			}
		}
		public void RegisterManager(TypeMembersManager manager)
		{
			_MembersManager = manager;
		}
		#endregion

		#region ICachedMemberType
		/// <summary>Members can be released when a manager can read them back and they are loaded now.</summary>
		public bool CanReleaseMembers()
		{
			return _MembersManager != null && !_MembersAreReleased && _MemberList != null && _MemberList.Count > 0;
		}
		public void ReleaseMembers()
		{
			lock (this)
			{
				if (_MemberList != null)
					foreach (object member in _MemberList)
					{
						LiteElement element = member as LiteElement;
						if (element != null)
							element.SetParent(null);
					}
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
					AddMember(member as LiteMemberElement);
			}
		}
		public ITextRangeCollection GetRangesInFile(string fileName)
		{
			TextRangeCollection result = new TextRangeCollection();
			ISourceFileCollection files = Files;
			ITextRangeCollection ranges = Ranges;
			int index = 0;
			foreach (object item in files)
			{
				ISourceFile file = item as ISourceFile;
				if (file != null && string.Equals(file.Name, fileName, StringComparison.OrdinalIgnoreCase) && index < ranges.Count)
					result.Add(ranges[index]);
				index++;
			}
			return result;
		}
		public List<string> GetFiles()
		{
			List<string> result = new List<string>();
			foreach (object item in Files)
			{
				ISourceFile file = item as ISourceFile;
				if (file != null)
					result.Add(file.Name);
			}
			return result;
		}
		public bool MembersAreReleased
		{
			get { lock (this) return _MembersAreReleased; }
		}
		public bool MembersAreReleasedWithoutLock { get { return _MembersAreReleased; } }
		public TypeMembersManager MembersManager { get { return _MembersManager; } }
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
			return !string.IsNullOrEmpty(fullTypeName) && (FullName == fullTypeName || RootNamespaceFullName == fullTypeName || DescendsFrom(fullTypeName));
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
			int dot = fullTypeName.LastIndexOf('.');
			string shortName = dot < 0 ? fullTypeName : fullTypeName.Substring(dot + 1);
			foreach (ITypeReferenceExpression ancestor in AncestorReferences())
				if (ancestor.Name == fullTypeName || ancestor.Name == shortName || ancestor.FullSignature == fullTypeName)
					return true;
			foreach (ITypeElement baseType in GetBaseTypes(null))
			{
				if (baseType.FullName == fullTypeName)
					return true;
				LiteTypeElement liteType = baseType as LiteTypeElement;
				if (liteType != null ? liteType.DescendsFrom(fullTypeName, visited) : baseType.DescendsFrom(fullTypeName))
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
			return type != null && DescendsFrom(resolver, this, type.FullName);
		}
		public override bool Is(ITypeElement type)
		{
			return type != null && (Is(type.FullName) || DescendsFrom(type.FullName));
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return Is(fullTypeName) || DescendsFrom(resolver, this, fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && Is(resolver, type.FullName);
		}
		/// <summary>True when <paramref name="type"/> derives from, or implements, the type with that full name.</summary>
		public static bool DescendsFrom(ITypeElement type, string fullTypeName)
		{
			return type != null && type.DescendsFrom(fullTypeName);
		}
		/// <summary>The same, with the ancestors found through the resolver (as the type finds them itself when it is null).</summary>
		public static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName)
		{
			if (type == null || string.IsNullOrEmpty(fullTypeName))
				return false;
			if (resolver == null)
				return type.DescendsFrom(fullTypeName);
			return DescendsFrom(resolver, type, fullTypeName, new List<ITypeElement>());
		}
		static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName, List<ITypeElement> visited)
		{
			visited.Add(type);
			foreach (ITypeElement baseType in type.GetBaseTypes(resolver))
				if (!visited.Contains(baseType) && (baseType.FullName == fullTypeName || DescendsFrom(resolver, baseType, fullTypeName, visited)))
					return true;
			return false;
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return FindMember(this, name, null, searchInAncestors, new List<ITypeElement>());
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return FindMember(this, name, filter, searchInAncestors, new List<ITypeElement>());
		}
		/// <summary>The first member of <paramref name="type"/> with this name that the filter accepts (any, for a null filter), then in its ancestors when asked.</summary>
		internal static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, List<ITypeElement> visited)
		{
			visited.Add(type);
			foreach (IMemberElement member in type.FindMembers(name))
				if (filter == null || filter.Apply(member))
					return member;
			if (!searchInAncestors)
				return null;
			foreach (ITypeElement baseType in type.GetBaseTypes())
			{
				if (visited.Contains(baseType))
					continue;
				IMemberElement result = FindMember(baseType, name, filter, true, visited);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>The ancestor references, primary first.</summary>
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
		/// <summary>The declaration an ancestor reference names, through the resolver when one is given.</summary>
		static ITypeElement ResolveAncestor(ITypeReferenceExpression ancestor, ISourceTreeResolver resolver)
		{
			if (resolver != null)
				return resolver.GetDeclaration(ancestor) as ITypeElement;
			return ancestor.GetDeclaration() as ITypeElement;
		}
		public ITypeElement GetBaseType()
		{
			return GetBaseType(null);
		}
		/// <summary>The declaration of the primary ancestor, unless that is an interface.</summary>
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
		/// <summary>The declarations of the ancestors that can be found, primary first.</summary>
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
				NotifyMembersAccessed();
				LoadMembersIfNeeded();
				return _MemberList == null ? EmptyLiteElements.EmptyIMemberElementCollection : _MemberList;
			}
		}
		/// <summary>True for the type the resolver makes to stand for a type parameter.</summary>
		public virtual bool IsTypeParameter
		{
			get { return _IsTypeParameter; }
			set { _IsTypeParameter = value; }
		}
		public ITypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameterList == null)
					return new LiteTypeParameterCollection();
				return _TypeParameterList;
			}
		}
		public bool IsGeneric { get { return _TypeParameterList != null && _TypeParameterList.Count > 0; } }
		public virtual IGenericElement GenericTemplate { get { return null; } }
		public virtual bool IsActivatedGeneric { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration { get { return true; } }
		#endregion

		#region ITypeElementModifier
		void ITypeElementModifier.AddMember(IMemberElement member)
		{
			AddMember(member as LiteMemberElement);
		}
		void ITypeElementModifier.SetPrimaryAncestor(ITypeReferenceExpression ancestor)
		{
			SetPrimaryAncestor(ancestor as LiteTypeReferenceExpression);
		}
		void ITypeElementModifier.AddSecondaryAncestor(ITypeReferenceExpression ancestor)
		{
			AddSecondaryAncestor(ancestor as LiteTypeReferenceExpression);
		}
		void IGenericElementModifier.AddTypeParameter(ITypeParameter typeParameter)
		{
			AddTypeParameter(typeParameter as LiteTypeParameterElement);
		}
		#endregion
	}
}
