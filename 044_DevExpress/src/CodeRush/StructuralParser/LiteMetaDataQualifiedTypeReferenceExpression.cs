/*
 * Models a named type reference that carries a second type reference as its BaseType and reports
 * itself as QualifiedTypeReference. The name, constructors and visiting come from the simple base,
 * whose Accept and GetAllChildren read the virtual BaseType and so reach this child without an
 * override here. Storing the child always goes through SetBaseType, which re-parents it.
 * Serialization appends the base type after the base class data.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable()]
	class LiteMetaDataQualifiedTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression {
		ITypeReferenceExpression _BaseType;

		#region ctors
		public LiteMetaDataQualifiedTypeReferenceExpression() {
		}
		public LiteMetaDataQualifiedTypeReferenceExpression(String name, LiteMetaDataTypeReferenceExpression baseType)
			: base(name) {
			SetBaseType(baseType);
		}
		/// <summary>
		/// No null check is needed: a null argument fails the as cast, so only the field is
		/// cleared.
		/// </summary>
		protected void SetBaseType(ITypeReferenceExpression baseType) {
			this._BaseType = baseType;
			IElementModifier modifier = baseType as IElementModifier;
			if(modifier != null)
				modifier.SetParent(this);
		}
		#endregion
		#region CloneDataFrom
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteMetaDataQualifiedTypeReferenceExpression))
				return;
			LiteMetaDataQualifiedTypeReferenceExpression sourceLiteType = (LiteMetaDataQualifiedTypeReferenceExpression)source;
			// With no source base type, the field keeps its current value, which is null for a new
			// clone.
			if(sourceLiteType._BaseType != null)
				SetBaseType(sourceLiteType._BaseType.Clone(options) as ITypeReferenceExpression);
		}
		#endregion #CloneDataFrom
		#region serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Must read the child after the base data, matching WriteData.
			SetBaseType(Read(reader) as ITypeReferenceExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, this._BaseType as LiteMetaDataElement);
		}
		#endregion #serialization
		#region LiteElement members
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(oldElement == _BaseType) {
				// A replacement that is not a LiteMetaDataTypeReferenceExpression becomes null
				// through the as cast.
				SetBaseType(newElement as LiteMetaDataTypeReferenceExpression);
				return;
			}
			// Anything other than the base type falls through to the simple base, which does
			// nothing.
			base.ReplaceChild(oldElement, newElement);
		}
		#endregion
		#region Clone
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataQualifiedTypeReferenceExpression clone = new LiteMetaDataQualifiedTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion #Clone
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedTypeReference; } }
		public override ITypeReferenceExpression BaseType { get { return this._BaseType; } }
	}
}
