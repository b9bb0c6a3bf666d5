using System;

using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Describes a field read from metadata; it carries only a name, member data and a type, and
	/// every field-kind flag is fixed.
	/// </summary>
	[Serializable]
	class LiteMetaDataFieldElement : LiteMetaDataMemberElement, IFieldElement, IHasArrayNameModifier {
		#region Fields
		ITypeReferenceExpression _Type;
		#endregion
		#region Constructors
		public LiteMetaDataFieldElement() {
		}
		public LiteMetaDataFieldElement(string name, ITypeReferenceExpression type)
			: base(name) {
			SetType(type);
		}
		#endregion
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			// IsObjectCreationInit is always false here, so a non-null type is always visited.
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			// Kept in step with Accept so enumeration and visiting see the same children.
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
		}
		protected void SetType(ITypeReferenceExpression type) {
			_Type = type;
			if (_Type is IElementModifier)
				((IElementModifier)_Type).SetParent(this);
		}
		/// <summary>
		/// Event-like pattern: base data is copied first, then the type is deep-cloned with the
		/// same options when the source is a field.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataFieldElement))
				return;
			LiteMetaDataFieldElement sourceField = (LiteMetaDataFieldElement)source;
			if (sourceField._Type != null) {
				SetType(((IElement)sourceField._Type).Clone(options) as ITypeReferenceExpression);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Type == oldElement) {
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFieldElement result = new LiteMetaDataFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Only the type is written after base data; ReadData reads exactly one element back.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The property setter re-parents the loaded type to this field.
			Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
		}

		public ITypeReferenceExpression Type {
			get { return _Type; }
			set { SetType(value); }
		}
		/// <summary>
		/// Modifier changes are discarded; Modifiers always returns the shared empty collection.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers) { }
		public void AddModifier(LiteElement element) { }
		public IElementCollection Modifiers {
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		ICollection IHasArrayNameModifier.Modifiers {
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}

		public override bool IsConst {
			get {
				return false;
			}
		}

		// The default value of the field
		public virtual IExpression Expression {
			get {
				return null;
			}
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Field; }
		}

		public override int ImageIndex {
			get { return 19; }
		}

		// If true, indicates that the field is a local definition
		public bool IsLocal {
			get {
				return false;
			}
		}

		// If true, indicates that the field is the definition of a class/interface/struct field
		public bool IsField {
			get {
				return true;
			}
		}

		public bool IsParameter {
			get {
				return false;
			}
		}

		public bool IsTypeDef {
			get {
				return false;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsAspxTag {
			get {
				return false;
			}
		}

		// If true, indicates that the field is a asp.net server control that will be compiled
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsRunAtServer {
			get {
				return false;
			}
			// The setter ignores its value, so IsRunAtServer always reads false.
			set {
			}
		}

		// If true, indicates that the type for the field hasn been left off
		// It will be autcompleted to the type of the variable that defines
		// the field.
		public bool IsObjectCreationInit {
			get {
				return false;
			}
		}

		// If true indicates that the field is an array with a size set
		// and that it is not a pointer to a block of memory
		public bool IsFixedSizeBuffer {
			get {
				return false;
			}
		}

		public virtual bool IsBitField {
			get {
				return false;
			}
		}

		public virtual IExpression BitFieldSize {
			get {
				return null;
			}
		}

		public override bool IsVolatile {
			get {
				return false;
			}
		}

		public bool IsWithEvents {
			get {
				return false;
			}
		}
		/// <summary>
		/// The setter ignores its value, so NodeLink stays null and HasNodeLink is always false.
		/// </summary>
		public virtual IElement NodeLink {
			get { return null; }
			set { }
		}
		public bool HasNodeLink {
			get { return NodeLink != null; }
		}
	}
}
