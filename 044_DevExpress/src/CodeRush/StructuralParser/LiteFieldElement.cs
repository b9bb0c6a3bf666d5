/*
 * Models a field declaration as a node in a lightweight syntax tree. It holds a type reference, a
 * modifier collection that is created on first use, and five flags. The type and the modifiers are
 * shown to visitors and to child enumeration, but the type is left out whenever
 * IsObjectCreationInit is true. Every path that assigns the type (construction, cloning, child
 * replacement and binary reading) goes through SetType, so the type's parent is always this
 * element. ReadData must consume values in exactly the order WriteData emits them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser.Helpers;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteFieldElement : LiteMemberElement, IFieldElement, IHasArrayNameModifier
	{
		private LiteTypeReferenceExpression _Type;
		/// <summary>
		/// Stays null until the Modifiers getter or a modifier setter allocates it, so Accept and
		/// GetAllChildren test the raw field and never create an empty collection just to walk it.
		/// </summary>
		private IElementCollection _Modifiers;
		private bool _IsTypeDef;
		private bool _IsObjectCreationInit;
		private bool _IsFixedSizeBuffer;
		private bool _IsVolatile;
		private bool _IsWithEvents;
		public LiteFieldElement() { }
		public LiteFieldElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			// The same IsObjectCreationInit condition governs GetAllChildren, so visiting and
			// enumeration report the same children.
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		/// <summary>
		/// Wraps base.GetAllChildren in an ordinary method so that the iterator below can reach the
		/// base implementation without using base inside the iterator body.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			// Children come out in this order: the base children, then the type, then each
			// modifier.
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
			if (_Modifiers != null)
				foreach (IElement child in _Modifiers)
					yield return child;
		}

		/// <summary>
		/// A null type is stored as is, and no parent is set on it.
		/// </summary>
		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		/// <summary>
		/// A null source copies nothing. A source that is not a LiteFieldElement copies only the
		/// base data. The type is cloned with the same options, while modifiers are deep-cloned
		/// only when the source has at least one, so an empty source collection leaves this
		/// element's collection unallocated.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFieldElement sourceFieldElement = source as LiteFieldElement;
			if (sourceFieldElement == null)
				return;
			if (sourceFieldElement._Type != null)
				SetType(sourceFieldElement._Type.Clone(options) as LiteTypeReferenceExpression);
			if (sourceFieldElement._Modifiers != null && sourceFieldElement._Modifiers.Count != 0)
				SetModifiers(sourceFieldElement._Modifiers.DeepClone());
			_IsTypeDef = sourceFieldElement._IsTypeDef;
			_IsObjectCreationInit = sourceFieldElement._IsObjectCreationInit;
			_IsFixedSizeBuffer = sourceFieldElement._IsFixedSizeBuffer;
			_IsVolatile = sourceFieldElement._IsVolatile;
			_IsWithEvents = sourceFieldElement._IsWithEvents;
		}
		/// <summary>
		/// The type is matched by reference first, then the modifiers, and anything else is passed
		/// to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_Modifiers, oldElement))
				LiteElementHelper.Replace(_Modifiers, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFieldElement result = new LiteFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The order here mirrors WriteData: base data, type, modifiers, then IsTypeDef,
		/// IsObjectCreationInit, IsFixedSizeBuffer, IsVolatile and IsWithEvents. Reading the type
		/// and modifiers uses FirstFile as the source-file context.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType((LiteTypeReferenceExpression)Read(reader, FirstFile as SourceFile));
			this.ReadElements<IElementCollection>(ref this._Modifiers, reader, FirstFile as SourceFile);
			_IsTypeDef = reader.ReadBoolean();
			_IsObjectCreationInit = reader.ReadBoolean();
			_IsFixedSizeBuffer = reader.ReadBoolean();
			_IsVolatile = reader.ReadBoolean();
			_IsWithEvents = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Type);
			Write(writer, _Modifiers);
			writer.Write(_IsTypeDef);
			writer.Write(_IsObjectCreationInit);
			writer.Write(_IsFixedSizeBuffer);
			writer.Write(_IsVolatile);
			writer.Write(_IsWithEvents);
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		/// <summary>
		/// A null collection is ignored. Otherwise the elements are handed to
		/// LiteElementHelper.AddElements against the Modifiers getter, which allocates the backing
		/// collection if needed.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers)
		{
			if (modifiers == null)
				return;
			LiteElementHelper.AddElements(this, Modifiers, modifiers);
		}
		public void AddModifier(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, Modifiers, element);
		}
		public IElementCollection Modifiers
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Unlike the public Modifiers getter, this explicit implementation returns the raw field,
		/// which is null if no modifier was ever added.
		/// </summary>
		ICollection IHasArrayNameModifier.Modifiers { get { return _Modifiers; } }
		public override bool IsConst
		{
			get { return false; }
		}
		public virtual IExpression Expression
		{
			get { return null; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Field; }
		}
		public override int ImageIndex
		{
			get { return 19; }
		}
		public bool IsLocal
		{
			get { return false; }
		}
		public bool IsField
		{
			get { return true; }
		}
		public bool IsParameter
		{
			get { return false; }
		}
		public bool IsTypeDef
		{
			get { return _IsTypeDef; }
			set { _IsTypeDef = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsAspxTag
		{
			get { return false; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsRunAtServer
		{
			get { return false; }
			set { } // no-op
		}
		public bool IsObjectCreationInit
		{
			get { return _IsObjectCreationInit; }
			set { _IsObjectCreationInit = value; }
		}
		public bool IsFixedSizeBuffer
		{
			get { return _IsFixedSizeBuffer; }
			set { _IsFixedSizeBuffer = value; }
		}
		public virtual bool IsBitField
		{
			get { return false; }
		}
		public virtual IExpression BitFieldSize
		{
			get { return null; }
		}
		public override bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public override bool IsWithEvents
		{
			get { return _IsWithEvents; }
			set { _IsWithEvents = value; }
		}
		public virtual IElement NodeLink
		{
			get { return null; }
			set { } // no-op
		}
		/// <summary>
		/// Here it is false, since NodeLink returns null, unless a subclass overrides NodeLink.
		/// </summary>
		public bool HasNodeLink
		{
			get { return NodeLink != null; }
		}
	}
}
