/*
 * Models a metadata parameter that is always optional and may carry a default-value expression,
 * kept as one extra child after the base parameter's children. Cloning, child replacement, binary
 * reading and the DefaultValue setter all store the default through SetExpression, so its parent
 * points back here. Reading and writing handle base data first, then the default, and both must
 * keep that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteMetaDataOptionalParameterElement : LiteMetaDataParameterElement {
		/// <summary>
		/// Null means no default; otherwise it is visited and enumerated after the base children.
		/// </summary>
		LiteMetaDataExpression _DefaultValue;
		public LiteMetaDataOptionalParameterElement() { }
		public LiteMetaDataOptionalParameterElement(string name, ITypeReferenceExpression type)
			: base(name, type) { }
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_DefaultValue != null) visitor.Visit(_DefaultValue);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			IEnumerable<IElement> children = GetBaseAllChildren();
			foreach (IElement child in children)
				yield return child;
			if (_DefaultValue != null)
				yield return _DefaultValue;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// Base data is copied from any source, but the default only from another optional
			// parameter.
			if (!(source is LiteMetaDataOptionalParameterElement)) return;
			LiteMetaDataOptionalParameterElement parameterElement = (LiteMetaDataOptionalParameterElement)source;
			if (parameterElement._DefaultValue != null)
				SetExpression(parameterElement._DefaultValue.Clone(options) as LiteMetaDataExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Reference match; a replacement that is not a LiteMetaDataExpression becomes null and
			// clears the default.
			if (_DefaultValue == oldElement)
				SetExpression(newElement as LiteMetaDataExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The default expression is cloned with the same options and reparented to the copy.
			LiteMetaDataOptionalParameterElement parameterElement = new LiteMetaDataOptionalParameterElement();
			parameterElement.CloneDataFrom(this, options);
			return parameterElement;
		}
		void SetExpression(LiteMetaDataExpression exp) {
			_DefaultValue = exp;
			if (_DefaultValue != null)
				_DefaultValue.SetParent(this);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Must follow base.ReadData to mirror WriteData's order; the cast throws if the stored
			// element is not an expression.
			SetExpression((LiteMetaDataExpression)LiteMetaDataElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _DefaultValue);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionalParameter; } }
		public override bool IsOptional { get { return true; } }
		public override IExpression DefaultValue {
			get {
				return _DefaultValue;
			}
			set {
				// Any value that is not a LiteMetaDataExpression clears the default.
				SetExpression(value as LiteMetaDataExpression);
			}
		}
	}
}
