/*
 * Expression node that wraps one optional inner expression. SetExpression is the only code that
 * stores the inner expression and makes this node its parent, and construction, cloning,
 * replacement and binary reading all go through it. Visiting and child enumeration expose only
 * that one child. Serialization writes it after the base data, and ReadData reads it back in the
 * same order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteUncheckedExpression : LiteExpression, IUncheckedExpression, IExpression, IElement {
		/// <summary>
		/// Null when there is no inner expression; every traversal checks for that.
		/// </summary>
		LiteExpression _Expression;
		public LiteUncheckedExpression() {
		}

		public LiteUncheckedExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		#region Overriden LiteElement methods
		/// <summary>
		/// Visits only the inner expression; the base Accept is not called.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		/// <summary>
		/// After the null check and the base copy, the inner expression is cloned with the same
		/// options and parented to this node through SetExpression.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteUncheckedExpression))
				return;
			LiteUncheckedExpression sourceUncheckedExpression = (LiteUncheckedExpression)source;
			if (sourceUncheckedExpression._Expression != null)
				SetExpression(sourceUncheckedExpression._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Only the inner expression can be replaced; a newElement that isn't a LiteExpression
		/// clears it, and any other oldElement is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUncheckedExpression result = new LiteUncheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			else
				return resolver.Resolve(this);
		}
		#region ILiteElement preservation
		/// <summary>
		/// Base data comes first and then the inner expression, which may be null; ReadData depends
		/// on this order.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}
		/// <summary>
		/// Reads the inner expression back and passes it through SetExpression so that its parent
		/// is this node.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetExpression(LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.UncheckedExpression; } }
		public override int ImageIndex { get { return 106; } }
		#region IUncheckedExpression Members
		public IExpression Expression { get { return _Expression; } }
		#endregion
	}
}
