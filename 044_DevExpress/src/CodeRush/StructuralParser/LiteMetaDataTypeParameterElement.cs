/*
 * Represents a generic type parameter loaded from metadata, holding its name, variance direction,
 * an optional activated type and a lazily created list of constraints. Constraints are added and
 * removed through this class or through the ITypeParameterModifier interface, whose explicit
 * members forward to the public ones. Binary serialization writes the base data, then the
 * direction as one byte, then the constraints, and ReadData reads them back in the same order, so
 * the two methods must change together. Cloning copies the name and direction and deep-clones the
 * constraints.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.Parser;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[ Serializable ]
	class LiteMetaDataTypeParameterElement : LiteMetaDataElement, ITypeParameter, ITypeParameterModifier {
		private string _Name;
		private ITypeReferenceExpression _ActivatedType;
		private LiteTypeParameterConstraintCollection _ConstraintsList;
		/// <summary>
		/// A new parameter reports In until a direction is set, read or cloned.
		/// </summary>
		TypeParameterDirection _Direction = TypeParameterDirection.In;

		public LiteMetaDataTypeParameterElement() {
		}
		public LiteMetaDataTypeParameterElement(string name) {
			_Name = name;
		}
		/// <summary>
		/// Created on first add only; read-only members use the field, so an unconstrained
		/// parameter never allocates a list.
		/// </summary>
		LiteTypeParameterConstraintCollection ConstraintsList {
			get {
				if(_ConstraintsList == null)
					_ConstraintsList = new LiteTypeParameterConstraintCollection();
				return _ConstraintsList;
			}
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		/// <summary>
		/// Children are the constraints only; the activated type is not reported as a child.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ConstraintsList != null)
				 foreach (LiteMetaDataElement child in _ConstraintsList)
					 yield return child;
		}
		protected void SetActivatedType(ITypeReferenceExpression type) {
			_ActivatedType = type;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataTypeParameterElement otherMetaData = source as LiteMetaDataTypeParameterElement;
			if (otherMetaData == null)
				return;
			_Name = otherMetaData._Name;
			_Direction = otherMetaData._Direction;
			if (otherMetaData._ConstraintsList != null) {
				_ConstraintsList = otherMetaData._ConstraintsList.DeepClone(options) as LiteTypeParameterConstraintCollection;
				SetParent(_ConstraintsList);
            }
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataTypeParameterElement clone = new LiteMetaDataTypeParameterElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// Null is ignored, so the explicit interface member below also drops any constraint that
		/// is not a LiteMetaDataTypeParameterConstraintElement, since its cast yields null.
		/// </summary>
		public void AddConstraint(LiteMetaDataTypeParameterConstraintElement constraint) {
			if (constraint == null)
				return;
			LiteElementHelper.AddElement(this, ConstraintsList, constraint);
		}
		public void RemoveConstraint(LiteMetaDataTypeParameterConstraintElement constraint) {
			LiteElementHelper.RemoveElement(_ConstraintsList, constraint);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The direction is narrowed to a single byte, so it round-trips only while every
			// TypeParameterDirection value fits in a byte.
			writer.Write((byte)_Direction);
			LiteElement.Write(writer, _ConstraintsList);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_Direction = (TypeParameterDirection)reader.ReadByte();
			// The field is passed by reference so ReadElements can assign the list it reads.
			ReadElements<LiteTypeParameterConstraintCollection>(ref _ConstraintsList, reader);
		}
		#region Public

		public override string Name { get { return _Name; } set { _Name = value; } }
		public ITypeParameterConstraintCollection Constraints {
			get {
				if(_ConstraintsList == null)
					return EmptyLiteElements.EmptyITypeParameterConstraintCollection;
				return _ConstraintsList;
			}
		}
		/// <summary>
		/// True exactly when an activated type has been stored, regardless of constraints.
		/// </summary>
		public bool IsActivated { get { return _ActivatedType != null; } }
		public virtual ITypeReferenceExpression ActivatedType { 
			get { return _ActivatedType; }
			set { SetActivatedType(value as LiteTypeReferenceExpression); }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameter; } }
		public override int ImageIndex { get { return 129; } }
		/// <summary>
		/// The interface's read-only Direction and the public settable Direction share the same
		/// field.
		/// </summary>
		TypeParameterDirection ITypeParameter.Direction { get { return _Direction; } }
		public TypeParameterDirection Direction { 
			get { return _Direction; }
			set { 
				_Direction = value;
			}
		}

		#endregion
		/// <summary>
		/// Passes the value to the protected setter unchanged.
		/// </summary>
		void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type) {
			SetActivatedType(type);
		}
		void ITypeParameterModifier.AddConstraint(ITypeParameterConstraint constraint) {
			AddConstraint(constraint as LiteMetaDataTypeParameterConstraintElement);
		}
		void ITypeParameterModifier.RemoveConstraint(ITypeParameterConstraint constraint) {
			RemoveConstraint(constraint as LiteMetaDataTypeParameterConstraintElement);
		}
		void ITypeParameterModifier.SetDirection(TypeParameterDirection direction) {
			Direction = direction;
		}
	}
}
