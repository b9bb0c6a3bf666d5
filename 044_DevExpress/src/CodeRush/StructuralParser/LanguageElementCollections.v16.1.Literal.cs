/*
 * Represents a parameter that can carry a default-value expression on top of the base parameter
 * data. Every operation that walks or copies the element first defers to the base parameter and
 * then handles the default value: visiting, listing children, cloning, child replacement and
 * binary reading and writing. All assignments of the default go through SetExpression, which also
 * makes this element the expression's parent.
 */
using DevExpress.CodeRush.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteOptionalParameterElement : LiteParameterElement {
		LiteExpression _DefaultValue;
		public LiteOptionalParameterElement() {
		}
		public LiteOptionalParameterElement(string name, LiteTypeReferenceExpression type) : base(name, type) {
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_DefaultValue != null)
				visitor.Visit(_DefaultValue);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_DefaultValue != null)
				yield return _DefaultValue;
		}
		/// <summary>
		/// Null clears the default. A non-null expression is adopted as a child by pointing its
		/// parent at this element.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_DefaultValue = expression;
			if (_DefaultValue != null)
				_DefaultValue.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// A source of another parameter type supplies only the base data, and any existing
			// default here stays as it is.
			if (!(source is LiteOptionalParameterElement)) return;
			LiteOptionalParameterElement typedSource = (LiteOptionalParameterElement) source;
			if (typedSource._DefaultValue != null)
				SetExpression(typedSource._DefaultValue.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matches by reference. A replacement that is not a LiteExpression turns into null
			// through the cast and removes the default.
			if (_DefaultValue == oldElement)
				SetExpression(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteOptionalParameterElement result = new LiteOptionalParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads in the same order that WriteData writes: base fields first, then the default.
			SetExpression((LiteExpression) LiteElement.Read(reader, FirstSourceFile));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _DefaultValue);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionalParameter; } }
		public override bool IsOptional { get { return true; } }
		public override IExpression DefaultValue {
			get { return _DefaultValue; }
			// A value that is not a LiteExpression becomes null and clears the default.
			set { SetExpression(value as LiteExpression); }
		}
	}
}
