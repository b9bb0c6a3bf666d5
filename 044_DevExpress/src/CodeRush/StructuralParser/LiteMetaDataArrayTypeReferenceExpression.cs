/*
 * Models an array type reference in the lightweight metadata element tree, holding the element
 * type as its one child plus a rank. The constructor, ReplaceChild, CloneDataFrom and ReadData all
 * store the child through SetBaseType, which also makes this node its parent when the child
 * supports IElementModifier. WriteData emits base data, then the rank, then the base type element,
 * and ReadData must consume them in that same order. Resolution is handed to the resolver as a
 * plain type reference.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable()]
	class LiteMetaDataArrayTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
		/// <summary>
		/// Element type of the array and the only child that Accept and GetAllChildren expose; it
		/// stays null after the parameterless constructor until cloning or reading fills it.
		/// </summary>
		ITypeReferenceExpression _BaseType;
		/// <summary>
		/// Kept as UInt16, so BinaryWriter stores it in two bytes; the Rank property widens it to
		/// int.
		/// </summary>
		UInt16 _Rank;

		#region contructors
		public LiteMetaDataArrayTypeReferenceExpression() {
		}
		public LiteMetaDataArrayTypeReferenceExpression(LiteMetaDataTypeReferenceExpression baseType, UInt16 rank) {
			_Rank = rank;
			SetBaseType(baseType);
		}
		#endregion
		#region LiteElement members
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the base type can be swapped; other children are ignored, and a replacement
			// that is not an ITypeReferenceExpression becomes null through the as cast.
			if(_BaseType == oldElement)
				SetBaseType(newElement as ITypeReferenceExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_BaseType != null)
				visitor.Visit(_BaseType);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_BaseType != null)
				yield return _BaseType;
		}
		#endregion
		/// <summary>
		/// A null argument clears the child and skips parenting.
		/// </summary>
		protected void SetBaseType(ITypeReferenceExpression baseType) {
			this._BaseType = baseType;
			if(baseType == null)
				return;
			IElementModifier modifier = baseType as IElementModifier;
			if(modifier != null)
				modifier.SetParent(this);
		}
		#region CloneDataFrom
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data is copied from any source, but rank and base type only from another array
			// reference.
			if(!(source is LiteMetaDataArrayTypeReferenceExpression))
				return;
			LiteMetaDataArrayTypeReferenceExpression sourceLiteType = (LiteMetaDataArrayTypeReferenceExpression)source;
			this._Rank = sourceLiteType._Rank;
			if(sourceLiteType._BaseType != null)
				SetBaseType(sourceLiteType._BaseType.Clone(options) as ITypeReferenceExpression);
		}
		#endregion #CloneDataFrom
		#region Clone
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataArrayTypeReferenceExpression clone = new LiteMetaDataArrayTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion #Clone
		#region serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this._Rank = reader.ReadUInt16();
			// Reads the rank before the child, mirroring WriteData.
			SetBaseType(Read(reader) as ITypeReferenceExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(this._Rank);
			LiteMetaDataElement.Write(writer, this._BaseType as LiteMetaDataElement);
		}
		#endregion
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		/// <summary>
		/// Arrays take no type arguments, so the call is ignored.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			//nothing to do
		}
		public override ITypeReferenceExpression BaseType { get { return this._BaseType; } }
		public override int Rank { get { return _Rank; } }
		public override bool IsArrayType { get { return true; } }
		public override TypeReferenceType TypeReferenceType { get { return TypeReferenceType.Array; } }
	}
}
