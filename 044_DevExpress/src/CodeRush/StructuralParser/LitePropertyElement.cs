/*
 * Represents a property in a lightweight syntax tree: a type reference, optional getter and setter
 * method nodes, an optional initializer expression and a flags byte. Each child goes in through a
 * Set helper that also makes this element its parent. Visiting, child enumeration, cloning and
 * serialization all handle the base member data first, then type, getter, setter, initializer.
 * ReadData must consume fields in the order WriteData emits them. Parameters are always empty
 * here, and the parameter-modifier members ignore their input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LitePropertyElement : LiteMemberElement, IPropertyElement, IPropertyElementModifier {
		LiteTypeReferenceExpression _Type;
		LiteMethodElement _GetMethod;
		LiteMethodElement _SetMethod;
		LiteExpression _Initializer;
		/// <summary>
		/// Bit 0 backs IsExplicitInterfaceMember and bit 1 backs IsAutoImplemented; the whole byte
		/// is copied and serialized as is.
		/// </summary>
		byte _Flags;

		public LitePropertyElement() {
		}

		public LitePropertyElement(string name, LiteTypeReferenceExpression type)
			: base(name) {
			SetType(type);
		}

		/// <summary>
		/// Same order as GetAllChildren: base children, type, getter, setter, initializer, skipping
		/// whichever are null.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_GetMethod != null)
				visitor.Visit(_GetMethod);
			if (_SetMethod != null)
				visitor.Visit(_SetMethod);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}
		/// <summary>
		/// Wraps the base call so the iterator below reaches the base enumeration through an
		/// ordinary method rather than a base access inside the iterator.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren(){
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach(IElement child in GetBaseAllChildren())
				yield return child;
			if(_Type != null)
				yield return _Type;
			if(_GetMethod != null)
				yield return _GetMethod;
			if(_SetMethod != null)
				yield return _SetMethod;
			if(_Initializer != null)
				yield return _Initializer;
		}
		/// <summary>
		/// This and the other three Set helpers store the value and parent it when non-null;
		/// passing null just empties the slot.
		/// </summary>
		protected void SetGetMethod(LiteMethodElement method) {
			_GetMethod = method;
			if (_GetMethod != null)
				_GetMethod.SetParent(this);
		}
		protected void SetSetMethod(LiteMethodElement method) {
			_SetMethod = method;
			if (_SetMethod != null)
				_SetMethod.SetParent(this);
		}
		protected void SetType(LiteTypeReferenceExpression type) {
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		protected void SetInitializer(LiteExpression initializer) {
			_Initializer = initializer;
			if (_Initializer != null)
				_Initializer.SetParent(this);
		}
		/// <summary>
		/// Only a LitePropertyElement source contributes property data. Each present child is
		/// cloned with the same options and re-parented, so the copy shares no child nodes with the
		/// source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LitePropertyElement propElement = source as LitePropertyElement;
			if (propElement == null)
				return;
			_Flags = propElement._Flags;
			if (propElement._Type != null)
				SetType(propElement._Type.Clone(options) as LiteTypeReferenceExpression);
			if (propElement._Initializer != null)
				SetInitializer(propElement._Initializer.Clone(options) as LiteExpression);
			if (propElement._GetMethod != null)
				SetGetMethod(propElement._GetMethod.Clone(options) as LiteMethodElement);
			if (propElement._SetMethod != null)
				SetSetMethod(propElement._SetMethod.Clone(options) as LiteMethodElement);
		}
		/// <summary>
		/// Slots are checked by reference in the order type, getter, setter, initializer, and
		/// otherwise the base handles it. A replacement of the wrong kind becomes null through the
		/// cast and empties the slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Type == oldElement) {
				SetType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_GetMethod == oldElement) {
				SetGetMethod(newElement as LiteMethodElement);
				return;
			}
			if (_SetMethod == oldElement) {
				SetSetMethod(newElement as LiteMethodElement);
				return;
			}
			if (_Initializer == oldElement) {
				SetInitializer(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePropertyElement propElement = new LitePropertyElement();
			propElement.CloneDataFrom(this, options);
			return propElement;
		}
		/// <summary>
		/// Field order must mirror WriteData. The direct casts throw if a stored element has an
		/// unexpected type, while null children pass through.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetType((LiteTypeReferenceExpression)Read(reader, FirstFile as SourceFile));
			SetGetMethod((LiteMethodElement)Read(reader, FirstFile as SourceFile));
			SetSetMethod((LiteMethodElement)Read(reader, FirstFile as SourceFile));
			SetInitializer((LiteExpression)Read(reader, FirstFile as SourceFile));
			_Flags = reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Type);
			Write(writer, _GetMethod);
			Write(writer, _SetMethod);
			Write(writer, _Initializer);
			writer.Write(_Flags);
		}
		public virtual bool IsIndexed { get { return false; } }
		public override bool IsExplicitInterfaceMember {
			// With _Flags at 2 (auto-implemented only), setting this to true makes it 3, and
			// IsAutoImplemented stays true.
			get { return LiteElementHelper.BitIsSet(_Flags, 0); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 0, value); }
		}
		public bool IsAutoImplemented {
			get { return LiteElementHelper.BitIsSet(_Flags, 1); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 1, value); }
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>
		/// Non-Lite methods become null through the cast, so assigning one removes that accessor.
		/// </summary>
		public IMethodElement GetMethod { get { return _GetMethod; } set { SetGetMethod(value as LiteMethodElement); } }
		public IMethodElement SetMethod { get { return _SetMethod; } set { SetSetMethod(value as LiteMethodElement); } }
		public LiteExpression Initializer { get { return _Initializer; } set { SetInitializer(value); } }
		/// <summary>
		/// Properties here never have parameters; the setter discards its value.
		/// </summary>
		public virtual IParameterElementCollection Parameters { get { return EmptyLiteElements.EmptyIParameterElementCollection; } set { } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		public override int ImageIndex { get { return 34; } }
		IExpression IPropertyElement.Initializer { get { return _Initializer; } }
		void IWithParametersModifier.AddParameter(IParameterElement parameter) {
		}
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter) {
		}
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter) {
		}
		void IPropertyElementModifier.SetGetMethod(IMethodElement method) {
			GetMethod = method;
		}
		void IPropertyElementModifier.SetSetMethod(IMethodElement method) {
			SetMethod = method;
		}
	}
}
