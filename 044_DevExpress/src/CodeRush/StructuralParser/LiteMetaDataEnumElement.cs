/*
 * Models an enum member from meta-data with an optional value expression that it owns as a child.
 * SetValueExpression is the single place the expression is stored and parented, and it is used by
 * the constructor, by cloning and by reading. Visiting, child enumeration, cloning and
 * serialization each handle the base member first and the expression after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {

	[Serializable]
	class LiteMetaDataEnumElement : LiteMetaDataMemberElement, IEnumElement {
		/// <summary>
		/// Null when the member has no value expression, and each use checks for that.
		/// </summary>
		LiteMetaDataExpression _ValueExpression;
		public LiteMetaDataEnumElement() {
		}
		public LiteMetaDataEnumElement(string name)
			: base(name) {
		}
		public LiteMetaDataEnumElement(string name, LiteMetaDataExpression valueExpression)
			: base(name) {
			SetValueExpression(valueExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_ValueExpression != null) visitor.Visit(_ValueExpression);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_ValueExpression != null) yield return _ValueExpression;
		}
		protected void SetValueExpression(LiteMetaDataExpression valueExpression) {
			_ValueExpression = valueExpression;
			// Only a non-null expression gets this member as its parent, and null is stored as is.
			if (_ValueExpression != null)
				_ValueExpression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataEnumElement clone = source as LiteMetaDataEnumElement;
			if (clone == null) return;
			// The expression is cloned, not shared, so the copy gets its own parent link; a clone
			// that is not a LiteMetaDataExpression is stored as null.
			if (clone._ValueExpression != null)
				SetValueExpression(clone._ValueExpression.Clone(options) as LiteMetaDataExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataEnumElement clone = new LiteMetaDataEnumElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#region Serialization Support
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The static Write emits the None tag for a null expression, so a member without a
			// value reads back as null.
			LiteMetaDataElement.Write(writer, _ValueExpression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads after the base data, in the order WriteData used; a tag for any other element
			// type makes the cast throw.
			SetValueExpression((LiteMetaDataExpression)LiteMetaDataElement.Read(reader));
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
		public override int ImageIndex { get { return 15; } }
		public IExpression ValueExpression { get { return _ValueExpression; } }
	}
}
