/*
 * Represents one parameter in a lightweight syntax tree: a name, a type reference, a direction, an
 * optional attribute list and a flags byte. Whenever the type or attributes are assigned, they are
 * parented to this element. Visiting and child enumeration both go attributes first, then type.
 * Cloning deep-copies those children, and binary serialization writes type, direction byte,
 * attributes, then flags byte, so ReadData must consume them in exactly that order. The attribute
 * collection is created only when written to; readers get a shared empty collection until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteParameterElement : LiteSolidElement, IParameterElement, IBaseVariable, IParameterElementModifier {
		string _Name;
		ITypeReferenceExpression _Type;
		ArgumentDirection _Direction;
		/// <summary>
		/// Stays null until attributes are added, set or read; the write paths reach it through
		/// AttributeList, which allocates it on demand.
		/// </summary>
		LiteAttributeElementCollection _AttributeList;
		/// <summary>
		/// Only the Implicit and ReturnValue bits are read or changed here, and the whole value is
		/// stored as a single byte.
		/// </summary>
		LocalDeclarationFlags _ParameterFlags;

		public LiteParameterElement() {
		}

		/// <summary>
		/// Goes through SetType so the type reference gets this element as its parent.
		/// </summary>
		public LiteParameterElement(string name, LiteTypeReferenceExpression type) {
			_Name = name;
			SetType(type);
		}

		/// <summary>
		/// Same order as GetAllChildren: attributes, then type; with neither set, nothing is
		/// visited.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_AttributeList != null)
				foreach (IElement child in _AttributeList)
					yield return child;
			if (_Type != null)
				yield return _Type;
		}
		/// <summary>
		/// The parent link is set only when the type also implements IElementModifier; a null type
		/// just clears the slot.
		/// </summary>
		protected void SetType(ITypeReferenceExpression type) {
			_Type = type;
			IElementModifier elementModifier = _Type as IElementModifier;
			if (elementModifier != null)
				elementModifier.SetParent(this);
		}
		/// <summary>
		/// A null source copies nothing, and a source that is not a parameter copies only base
		/// data. Attributes and type are cloned with the same options and re-parented, so the copy
		/// shares no child nodes with the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteParameterElement))
				return;
			LiteParameterElement parameterElement = (LiteParameterElement)source;
			_Name = parameterElement._Name;
			if (parameterElement._AttributeList != null) {
				_AttributeList = parameterElement._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
			if (parameterElement._Type != null)
				SetType(parameterElement._Type.Clone(options) as ITypeReferenceExpression);
			_Direction = parameterElement._Direction;
			_ParameterFlags = parameterElement._ParameterFlags;
		}
		/// <summary>
		/// A null attribute is ignored; the first real add allocates the collection through
		/// AttributeList.
		/// </summary>
		public void AddAttribute(LiteAttributeElement attr) {
			if (attr == null)
				return;
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}
		public void AddAttributes(LiteAttributeElementCollection attributes) {
			if (attributes == null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}
		/// <summary>
		/// Clearing first replaces every existing attribute; passing null leaves an allocated but
		/// empty collection.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes) {
			AttributeList.Clear();
			AddAttributes(attributes);
		}
		/// <summary>
		/// The type slot is matched by reference before the attributes; an oldElement found in
		/// neither is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Type == oldElement) {
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_AttributeList, oldElement)) {
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
				return;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteParameterElement parameterElement = new LiteParameterElement();
			parameterElement.CloneDataFrom(this, options);
			return parameterElement;
		}
		/// <summary>
		/// Field order must mirror WriteData; the type is read relative to FirstSourceFile.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetType(Read(reader, FirstSourceFile) as ITypeReferenceExpression);
			_Direction = (ArgumentDirection)reader.ReadByte();
			ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader, FirstSourceFile);
			_ParameterFlags = (LocalDeclarationFlags)reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Type as LiteElement);
			writer.Write((byte)_Direction);
			Write(writer, _AttributeList);
			writer.Write((byte)_ParameterFlags);
		}
		/// <summary>
		/// Each Is overload returns false when no type is set; otherwise it defers to the type
		/// reference.
		/// </summary>
		public bool Is(string fullTypeName) {
			return Type != null && Type.Is(fullTypeName);
		}
		public bool Is(ITypeElement type) {
			return Type != null && Type.Is(type);
		}
		public bool Is(Type type) {
			return Type != null && Type.Is(type);
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			return Type != null && Type.Is(resolver, fullTypeName);
		}
		/// <summary>
		/// Private lazy accessor used by the write paths; the public Attributes getter does not use
		/// it, so reading never allocates.
		/// </summary>
		LiteAttributeElementCollection AttributeList {
			get {
				if (_AttributeList == null)
					_AttributeList = new LiteAttributeElementCollection();
				return _AttributeList;
			}
		}
		public override string Name { get { return _Name; } set { _Name = value; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ArgumentDirection Direction { get { return _Direction; } set { _Direction = value; } }
		public virtual bool IsOptional { get { return false; } }
		/// <summary>
		/// Both flags derive from Direction: with Direction set to ParamArray, IsParamArray is true
		/// and IsArgList is false.
		/// </summary>
		public bool IsParamArray { get { return Direction == ArgumentDirection.ParamArray; } }
		public bool IsArgList { get { return Direction == ArgumentDirection.ArgList; } }

		/// <summary>
		/// Setting or clearing touches only the Implicit bit: with flags Implicit|ReturnValue,
		/// setting this to false leaves ReturnValue.
		/// </summary>
		public bool IsImplicit {
			get { return (_ParameterFlags & LocalDeclarationFlags.Implicit) == LocalDeclarationFlags.Implicit; }
			set {
				if (value)
					_ParameterFlags |= LocalDeclarationFlags.Implicit;
				else
					_ParameterFlags &= ~LocalDeclarationFlags.Implicit;
			}
		}
		public bool IsReturnedValue {
			get { return (_ParameterFlags & LocalDeclarationFlags.ReturnValue) == LocalDeclarationFlags.ReturnValue; }
			set {
				if (value)
					_ParameterFlags |= LocalDeclarationFlags.ReturnValue;
				else
					_ParameterFlags &= ~LocalDeclarationFlags.ReturnValue;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsAspxTag { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsRunAtServer { get { return false; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
		public override int ImageIndex { get { return 66; } }
		public bool IsLocal { get { return true; } }
		public bool IsField { get { return false; } }
		public bool IsParameter { get { return true; } }
		public bool IsTypeDef { get { return false; } }
		public IExpression NameQualifier { get { return null; } }
		public virtual IExpression DefaultValue { get { return null; } set { } }
		public IAttributeElementCollection Attributes {
			// Callers never receive null; without attributes they get the shared empty collection.
			get { return _AttributeList != null ? _AttributeList : EmptyLiteElements.EmptyIAttributeElementCollection; }
			// A value that is not a LiteAttributeElementCollection becomes null through the cast,
			// so the setter just clears the attributes.
			set { SetAttributes(value as LiteAttributeElementCollection); }
		}
		/// <summary>
		/// Non-Lite attributes become null through the cast, and AddAttribute then ignores them.
		/// </summary>
		void IHasAttributesModifier.AddAttribute(IAttributeElement attribute) {
			AddAttribute(attribute as LiteAttributeElement);
		}
		void IHasAttributesModifier.RemoveAttribute(IAttributeElement attribute) {
			LiteElementHelper.RemoveElement(_AttributeList, attribute as LiteAttributeElement);
		}
		/// <summary>
		/// Forwards to the protected SetType so the parent link is set as for every other type
		/// assignment.
		/// </summary>
		void IParameterElementModifier.SetType(ITypeReferenceExpression type) {
			SetType(type);
		}
		void IParameterElementModifier.SetDirection(ArgumentDirection direction) {
			Direction = direction;
		}
	}
}
