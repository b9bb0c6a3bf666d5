/*
 * Describes a value-returning method read from metadata by adding a return type reference to the
 * base method element. The type is stored through SetType, which makes this element its parent. In
 * visiting, child enumeration, cloning, replacement and binary write and read, the type is handled
 * after the base data.
 */
using System;

using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteMetaDataFunctionElement : LiteMetaDataMethodElement, IMethodElement {
		#region Fields
		ITypeReferenceExpression _Type;
		#endregion
		#region Constructors
		public LiteMetaDataFunctionElement() {
		}
		public LiteMetaDataFunctionElement(string name, ITypeReferenceExpression type)
			: base(name) {
			SetType(type);
		}
		#endregion
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Type != null) {
				visitor.Visit(_Type);
			}
		}
		/// <summary>
		/// Keeps the base call outside the iterator body so the iterator below can reach the base
		/// children.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren()) {
				yield return element;
			}
			if (_Type != null) {
				yield return _Type;
			}
		}
		/// <summary>
		/// Only a type that implements IElementModifier gets this element as its parent.
		/// </summary>
		protected void SetType(ITypeReferenceExpression type) {
			_Type = type;
			if (_Type is IElementModifier)
				((IElementModifier)_Type).SetParent(this);
		}
		/// <summary>
		/// Base data is copied from any non-null source, and the type only from a function source.
		/// A null source type leaves this element's type as it is.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataFunctionElement))
				return;
			LiteMetaDataFunctionElement sourceElement = (LiteMetaDataFunctionElement)source;
			if (sourceElement._Type != null) {
				SetType(((IElement)sourceElement._Type).Clone(options) as ITypeReferenceExpression);
			}
		}
		/// <summary>
		/// If oldElement is not the return type, the call goes to the base; a replacement that is
		/// not a type reference clears the slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Type == oldElement) {
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFunctionElement result = new LiteMetaDataFunctionElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The type is written after the base data, matching the read order in ReadData. A non-null
		/// type that is not a LiteMetaDataElement makes this cast throw.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
		}
		#region IMethodElement Members

		// Returns the return type of the method
		public override ITypeReferenceExpression Type {
			get { return _Type; }
			// Goes through SetType, so the new type gets this element as its parent.
			set { SetType(value); }
		}
		/// <summary>
		/// Always reported as a function, since this element describes a value-returning method.
		/// </summary>
		public override MethodTypeEnum MethodType {
			get { return MethodTypeEnum.Function; }
		}
		#endregion
	}
}
