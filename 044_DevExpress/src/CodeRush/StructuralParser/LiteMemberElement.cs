/*
 * Base for member elements in the lite structural model. It holds a name, visibility, a bitmask of
 * specifier flags, attributes, an implements list, a name qualifier and child elements. Children
 * can be written to separate storage through the project's cache manager and left unloaded:
 * ReadChildrenList then only marks them released, and LoadChildrensIfNeeded fetches them the first
 * time a member that touches the children runs. That includes visiting, enumeration, adding,
 * replacing, cloning from this element, and the ChildrenList and CodeChildren getters. WriteData
 * and ReadData use one fixed field order, and every specifier boolean maps to bits of _Specifiers.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal abstract class LiteMemberElement : LitePartialElement, IMemberElement, IMemberElementModifier, IHasAttributesModifier
    {
        private string _Name;
        private bool _IsDefaultVisibility;
        private bool _HasDelimitedBlock;
        private MemberVisibility _Visibility;
        /// <summary>
        /// Bit set behind all the Is* specifier properties; each property reads or writes only its
        /// own flag bits.
        /// </summary>
        private AccessSpecifiersFlags _Specifiers;
        private LiteAttributeElementCollection _AttributeList;
        private LiteExpressionCollection _ImplementsList;
        /// <summary>
        /// Can be null either because there are no children or because they are still released, so
        /// read it only after LoadChildrensIfNeeded.
        /// </summary>
        private IElementCollection _ChildrenList;
        private LiteExpression _NameQualifier;
        /// <summary>
        /// Excluded from runtime serialization, so an instance restored that way starts with this
        /// false and treats _ChildrenList as already loaded.
        /// </summary>
        [NonSerialized]
        private bool _ChildrensAreReleased;
        /// <summary>
        /// Read back from the binary stream next to the children block. WriteData clears it before
        /// writing.
        /// </summary>
        private string _ChildrenStorageFileName;

        /// <summary>
        /// Defaults are public visibility, no specifier flags and an empty storage file name.
        /// </summary>
        protected LiteMemberElement()
        {
            _Visibility = MemberVisibility.Public;
            _Specifiers = AccessSpecifiersFlags.None;
            _ChildrenStorageFileName = string.Empty;
        }
        #region Serialization
        /// <summary>
        /// Lazily replaces _ChildrenList with the children read by the project's cache manager, and
        /// is a no-op unless ReadChildrenList marked the children released.
        /// </summary>
        private void LoadChildrensIfNeeded()
        {
            if (!_ChildrensAreReleased)
                return;
            // Cleared before the lookups, so a missing project, source model or cache manager
            // means one attempt only. Later calls do not retry, and the list keeps whatever it
            // held.
            _ChildrensAreReleased = false;
            ProjectElement project = Project as ProjectElement;
            if (project == null || project.SourceModel == null || project.SourceModel.CacheManager == null)
                return;
            SourceCacheManager cacheManager = project.SourceModel.CacheManager;
            _ChildrenList = cacheManager.ReadChildrens(this);
            if (_ChildrenList == null || _ChildrenList.Count == 0)
                return;
            // Loaded children are re-parented to this element. Entries that do not implement
            // IElementModifier keep their existing parent.
            for (int i = 0; i < _ChildrenList.Count; i++)
            {
                IElementModifier modifier = _ChildrenList[i] as IElementModifier;
                if (modifier != null)
                    modifier.SetParent(this);
            }
        }
        /// <summary>
        /// Stream layout is a boolean "released" flag. When it is false, the inline child elements
        /// follow, then the storage name. When it is true, only the storage name follows and the
        /// children are deferred.
        /// </summary>
        private void ReadChildrenList(BinaryReader reader)
        {
            bool releases = reader.ReadBoolean();
            if (!releases)
            {
                _ChildrensAreReleased = false;
                this.ReadElements(ref _ChildrenList, reader, FirstFile as SourceFile);
                _ChildrenStorageFileName = reader.ReadString();
            }
            else
            {
                _ChildrenStorageFileName = reader.ReadString();
                _ChildrensAreReleased = true;
            }
        }
        /// <summary>
        /// True only when all of these hold: the writer is a CacheDataWriter with separate member
        /// storage turned on, this is not a type element, the parent is null or a type element, and
        /// there is at least one child. For example, a member of a class with 3 children gives
        /// true; the same member nested under a non-type parent gives false.
        /// </summary>
        private bool ShouldUseSeparateStorage(CacheDataWriter dataWriter)
        {
            if (dataWriter == null)
                return false;
            if (!dataWriter.Options.UseSeparateMembersStorage)
                return false;
            if (this is LiteTypeElement)
                return false;
            if (Parent != null && !(Parent is ITypeElement))
                return false;
            if (_ChildrenList == null || _ChildrenList.Count == 0)
                return false;
            return true;
        }
        private void WriteChildrenList(BinaryWriter writer)
        {
            bool useSeparateStorage = ShouldUseSeparateStorage(writer as CacheDataWriter);
            ProjectElement project = Project as ProjectElement;
            // Falls back to inline children when no cache manager is reachable, so the flag
            // written next always describes what follows it.
            if (project == null || project.SourceModel == null || project.SourceModel.CacheManager == null)
                useSeparateStorage = false;
            // This is the boolean that ReadChildrenList reads first.
            writer.Write(useSeparateStorage);
            if (!useSeparateStorage)
                LiteElement.Write(writer, _ChildrenList);
            else
            {
                SourceCacheManager cacheManager = project.SourceModel.CacheManager;
                // Nothing follows the flag inline in this branch. WriteData writes
                // _ChildrenStorageFileName right after this call, and that is the only value
                // ReadChildrenList's released branch reads.
                cacheManager.WriteChildrens(this, _ChildrenList, useSeparateStorage);
            }
        }
        #endregion

        public LiteMemberElement(string name)
            : this()
        {
            _Name = name;
        }

        /// <summary>
        /// Returns null for members that do not implement IHasType, which makes every Is overload
        /// return false for them.
        /// </summary>
        private ITypeReferenceExpression GetTypeRef()
        {
            IHasType typedMember = this as IHasType;
            if (typedMember == null)
                return null;
            return typedMember.Type;
        }

        /// <summary>
        /// True only when every bit in the flag is set, so a flag made of several bits needs all of
        /// them.
        /// </summary>
        protected bool SpecifierIsSet(AccessSpecifiersFlags flag)
        {
            return (_Specifiers & flag) == flag;
        }
        /// <summary>
        /// Sets or clears only the bits in the flag and leaves every other specifier bit as it was.
        /// </summary>
        protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value)
        {
            if (value)
                _Specifiers |= flag;
            else
                _Specifiers &= ~flag;
        }
        /// <summary>
        /// Copies the scalar fields, deep-clones the attribute, implements and children
        /// collections, and clones the name qualifier. The storage file name and the released state
        /// are not copied, so the clone always holds its children in memory.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMemberElement))
                return;
            LiteMemberElement sourceMember = source as LiteMemberElement;
            _Name = sourceMember._Name;
            _Visibility = sourceMember._Visibility;
            _Specifiers = sourceMember._Specifiers;
            _IsDefaultVisibility = sourceMember._IsDefaultVisibility;
            _HasDelimitedBlock = sourceMember._HasDelimitedBlock;
            if (sourceMember._AttributeList != null)
            {
                _AttributeList = sourceMember._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
                SetParent(_AttributeList);
            }
            if (sourceMember._ImplementsList != null)
            {
                _ImplementsList = sourceMember._ImplementsList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_ImplementsList);
            }
            // Forces a released source to load its children, so they are cloned instead of
            // silently left out.
            sourceMember.LoadChildrensIfNeeded();
            if (sourceMember._ChildrenList != null)
            {
                _ChildrenList = sourceMember._ChildrenList.DeepClone(options) as IElementCollection;
                SetParent(_ChildrenList);
            }
            if (sourceMember._NameQualifier != null)
                SetNameQualifier(sourceMember._NameQualifier.Clone(options) as LiteExpression);
        }
        /// <summary>
        /// Visit order is attributes, name qualifier, implements list, then children. Children are
        /// loaded just before they are visited.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_AttributeList != null)
                LiteModelUtils.VisitNodeList(_AttributeList, visitor);
            if (_NameQualifier != null)
                visitor.Visit(_NameQualifier);
            if (_ImplementsList != null)
                LiteModelUtils.VisitNodeList(_ImplementsList, visitor);
            LoadChildrensIfNeeded();
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Yield order is attributes, name qualifier, subclass extras, implements list, then
        /// children. Because the method is an iterator, deferred children are loaded only when
        /// enumeration reaches them.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_AttributeList != null)
            {
                foreach (IElement item in _AttributeList)
                    yield return item;
            }
            if (_NameQualifier != null)
                yield return _NameQualifier;
            foreach (IElement item in GetDescendantChildrenOverride())
                yield return item;
            if (_ImplementsList != null)
            {
                foreach (IElement item in _ImplementsList)
                    yield return item;
            }
            LoadChildrensIfNeeded();
            if (_ChildrenList != null)
            {
                foreach (IElement item in _ChildrenList)
                    yield return item;
            }
        }
        /// <summary>
        /// Hook that lets subclasses yield extra children between the name qualifier and the
        /// implements list. By default it yields nothing.
        /// </summary>
        protected virtual IEnumerable<IElement> GetDescendantChildrenOverride()
        {
            yield break;
        }
        protected void SetNameQualifier(LiteExpression expression)
        {
            _NameQualifier = expression;
            if (_NameQualifier == null)
                return;
            _NameQualifier.SetParent(this);
        }
        /// <summary>
        /// Loads first so that deferred children read later cannot overwrite the list that holds
        /// the newly added element. A null element is ignored.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LoadChildrensIfNeeded();
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        public void AddAttribute(LiteAttributeElement attr)
        {
            if (attr == null)
                return;
            LiteElementHelper.AddElement(this, this.AttributeList, attr);
        }
        public void AddAttributes(LiteAttributeElementCollection attributes)
        {
            if (attributes == null)
                return;
            LiteElementHelper.AddElements(this, this.AttributeList, attributes);
        }
        /// <summary>
        /// Clears the existing attributes, then adds the given ones; null leaves the attribute list
        /// empty.
        /// </summary>
        public void SetAttributes(LiteAttributeElementCollection attributes)
        {
            this.AttributeList.Clear();
            AddAttributes(attributes);
        }
        public void RemoveAttribute(LiteAttributeElement attribute)
        {
            if (attribute == null)
                return;
            LiteElementHelper.RemoveElement(this.AttributeList, attribute);
        }
        public void AddImplements(LiteExpression expression)
        {
            if (expression == null)
                return;
            LiteElementHelper.AddElement(this, ImplementsList, expression);
        }
        public void AddImplements(LiteExpressionCollection expressions)
        {
            if (expressions == null)
                return;
            LiteElementHelper.AddElements(this, this.ImplementsList, expressions);
        }
        /// <summary>
        /// Adds the entries one at a time through the single-expression overload, so null entries
        /// are skipped.
        /// </summary>
        public void AddImplements(LiteExpression[] expressions)
        {
            if (expressions == null)
                return;
            foreach (LiteExpression expression in expressions)
                AddImplements(expression);
        }
        /// <summary>
        /// Clears the existing implements list, then adds the given expressions; null leaves it
        /// empty.
        /// </summary>
        public void SetImplements(LiteExpressionCollection expressions)
        {
            this.ImplementsList.Clear();
            AddImplements(expressions);
        }
        /// <summary>
        /// Searches children, then attributes, then implements list, then the name qualifier, and
        /// replaces at the first match only. If nothing matches, nothing changes and the base is
        /// not called.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            LoadChildrensIfNeeded();
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
            else if (LiteElementHelper.Contains(_AttributeList, oldElement))
                LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
            else if (LiteElementHelper.Contains(_ImplementsList, oldElement))
                LiteElementHelper.Replace(_ImplementsList, oldElement, newElement);
            else if (_NameQualifier == oldElement)
                SetNameQualifier(newElement as LiteExpression);
        }
        /// <summary>
        /// Every overload delegates to SourceModelUtils.GetOverrideCode. The defaults are no base
        /// call and empty code before and after.
        /// </summary>
        public string GetOverrideCode()
        {
            return SourceModelUtils.GetOverrideCode(this, false, String.Empty, String.Empty);
        }
        public string GetOverrideCode(bool callBase)
        {
            return SourceModelUtils.GetOverrideCode(this, callBase, String.Empty, String.Empty);
        }
        public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter)
        {
            return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
        }
        /// <summary>
        /// Must mirror WriteData exactly: base data, two booleans, visibility as one byte,
        /// specifiers as a 32-bit value, attributes, implements list, name qualifier, then the
        /// children block and storage name.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _IsDefaultVisibility = reader.ReadBoolean();
            _HasDelimitedBlock = reader.ReadBoolean();
            _Visibility = (MemberVisibility)reader.ReadByte();
            _Specifiers = (AccessSpecifiersFlags)reader.ReadUInt32();
            this.ReadElements(ref _AttributeList, reader, FirstFile as SourceFile);
            this.ReadElements(ref _ImplementsList, reader, FirstFile as SourceFile);
            SetNameQualifier((LiteExpression)LiteElement.Read(reader, FirstFile as SourceFile));
            ReadChildrenList(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Clearing first means the name written at the end comes only from what happens during
            // WriteChildrenList, not from an earlier read.
            _ChildrenStorageFileName = string.Empty;
            writer.Write(_IsDefaultVisibility);
            writer.Write(_HasDelimitedBlock);
            writer.Write((byte)_Visibility);
            writer.Write((uint)_Specifiers);
            LiteElement.Write(writer, _AttributeList);
            LiteElement.Write(writer, _ImplementsList);
            LiteElement.Write(writer, _NameQualifier);
            WriteChildrenList(writer);
            writer.Write(_ChildrenStorageFileName);
        }

        /// <summary>
        /// Each Is overload forwards to the member's type reference and returns false when there is
        /// none.
        /// </summary>
        public virtual bool Is(string fullTypeName)
        {
            ITypeReferenceExpression typeRef = GetTypeRef();
            if (typeRef == null)
                return false;
            return typeRef.Is(fullTypeName);
        }
        public virtual bool Is(ITypeElement type)
        {
            ITypeReferenceExpression typeRef = GetTypeRef();
            if (typeRef == null)
                return false;
            return typeRef.Is(type);
        }
        public virtual bool Is(Type type)
        {
            ITypeReferenceExpression typeRef = GetTypeRef();
            if (typeRef == null)
                return false;
            return typeRef.Is(type);
        }
        public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            ITypeReferenceExpression typeRef = GetTypeRef();
            if (typeRef == null)
                return false;
            return typeRef.Is(resolver, fullTypeName);
        }

        /// <summary>
        /// Private accessor for changes: it loads deferred children and creates an empty list on
        /// demand. CodeChildren does the same loading for reads but returns a shared empty
        /// collection instead of creating one.
        /// </summary>
        private IElementCollection ChildrenList
        {
            get
            {
                LoadChildrensIfNeeded();
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        private LiteAttributeElementCollection AttributeList
        {
            get
            {
                if (_AttributeList == null)
                    _AttributeList = new LiteAttributeElementCollection();
                return _AttributeList;
            }
        }
        private LiteExpressionCollection ImplementsList
        {
            get
            {
                if (_ImplementsList == null)
                    _ImplementsList = new LiteExpressionCollection();
                return _ImplementsList;
            }
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public IExpression NameQualifier
        {
            get { return _NameQualifier; }
            set { SetNameQualifier(value as LiteExpression); }
        }
        /// <summary>
        /// Returns a shared empty collection when no attributes exist yet, which avoids creating
        /// one just to read. A value that is not a LiteAttributeElementCollection becomes null and
        /// clears all attributes.
        /// </summary>
        public IAttributeElementCollection Attributes
        {
            get
            {
                if (_AttributeList == null)
                    return EmptyLiteElements.EmptyIAttributeElementCollection;
                return _AttributeList;
            }
            set { SetAttributes(value as LiteAttributeElementCollection); }
        }
        public string Signature
        {
            get
            {
                return SignatureBuilder.GetSignature(this);
            }
        }
        public MemberVisibility Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; }
        }
        public bool IsDefaultVisibility
        {
            get { return _IsDefaultVisibility; }
            set { _IsDefaultVisibility = value; }
        }
        public bool IsAbstract
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Abstract); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Abstract, value); }
        }
        public bool IsVirtual
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Virtual); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Virtual, value); }
        }
        public bool IsOverride
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Override); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Override, value); }
        }
        public bool IsNew
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.New); }
            set { SetSpecifierValue(AccessSpecifiersFlags.New, value); }
        }
        public virtual bool IsVolatile
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Volatile); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Volatile, value); }
        }
        public virtual bool IsWithEvents
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.WithEvents); }
            set { SetSpecifierValue(AccessSpecifiersFlags.WithEvents, value); }
        }
        public virtual bool IsConst
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Const); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Const, value); }
        }
        public bool IsConstVolatile
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile); }
            set { SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value); }
        }
        public bool IsPartial
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Partial); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Partial, value); }
        }
        public bool IsReadOnly
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.ReadOnly); }
            set { SetSpecifierValue(AccessSpecifiersFlags.ReadOnly, value); }
        }
        public bool IsStatic
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Static); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Static, value); }
        }
        public bool IsSealed
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Sealed); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Sealed, value); }
        }
        public bool IsExtern
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Extern); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Extern, value); }
        }
        public bool IsIterator
        {
            get { return SpecifierIsSet(AccessSpecifiersFlags.Iterator); }
            set { SetSpecifierValue(AccessSpecifiersFlags.Iterator, value); }
        }
        /// <summary>
        /// Always false at this level, and the setter discards the value; only an override can
        /// report an explicit interface member.
        /// </summary>
        public virtual bool IsExplicitInterfaceMember
        {
            get { return false; }
            set { }
        }
        /// <summary>
        /// Same pattern as Attributes: a shared empty collection when unset, and a value of another
        /// collection type clears the implements list.
        /// </summary>
        public IExpressionCollection Implements
        {
            get
            {
                if (_ImplementsList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _ImplementsList;
            }
            set { SetImplements(value as LiteExpressionCollection); }
        }
        /// <summary>
        /// Loads deferred children before returning them, and falls back to a shared empty
        /// collection when there are none.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                LoadChildrensIfNeeded();
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public bool HasDelimitedBlock
        {
            get { return _HasDelimitedBlock; }
            set { _HasDelimitedBlock = value; }
        }
        public string ChildrenStorageFileName
        {
            get { return _ChildrenStorageFileName; }
            set { _ChildrenStorageFileName = value; }
        }

        #region IMemberElement Implementation
        /// <summary>
        /// The explicit modifier methods route through the public properties, so each one touches
        /// only its own flag bits or the visibility.
        /// </summary>
        void IMemberElementModifier.SetIsAbstract(bool isAbstract)
        {
            IsAbstract = isAbstract;
        }
        void IMemberElementModifier.SetIsSealed(bool isSealed)
        {
            IsSealed = isSealed;
        }
        void IMemberElementModifier.SetIsStatic(bool isStatic)
        {
            IsStatic = isStatic;
        }
        void IMemberElementModifier.SetIsExtern(bool isExtern)
        {
            IsExtern = isExtern;
        }
        void IMemberElementModifier.SetIsOverride(bool isOverride)
        {
            IsOverride = isOverride;
        }
        void IMemberElementModifier.SetIsReadOnly(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }
        void IMemberElementModifier.SetIsVirtual(bool isVirtual)
        {
            IsVirtual = isVirtual;
        }
        void IMemberElementModifier.SetVisibility(MemberVisibility visibility)
        {
            Visibility = visibility;
        }
        /// <summary>
        /// An attribute that is not a LiteAttributeElement becomes null after the cast and is
        /// ignored by AddAttribute's null check.
        /// </summary>
        void IHasAttributesModifier.AddAttribute(IAttributeElement attribute)
        {
            AddAttribute(attribute as LiteAttributeElement);
        }
        void IHasAttributesModifier.RemoveAttribute(IAttributeElement attribute)
        {
            RemoveAttribute(attribute as LiteAttributeElement);
        }
        #endregion
    }
}
