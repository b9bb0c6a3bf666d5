/*
 * Represents a typeof expression whose single child may be any expression, not only a type
 * reference. SetExpression stores the child and makes this element its parent, and construction,
 * cloning, replacement and reading all use it. Two views of the child are offered: Expression
 * returns it as stored, and TypeReference returns it only when it is a type reference.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteTypeOfExpression : LiteExpression, ITypeOfExpression {
		LiteExpression _Expression;
		#region Constructors
		public LiteTypeOfExpression() : base() { }
		/// <summary>
		/// The parameter is named for a type reference, but any LiteExpression is accepted and
		/// stored as the expression.
		/// </summary>
		public LiteTypeOfExpression(LiteExpression typeReference) {
			SetExpression(typeReference);
		}
		#endregion
		#region Element Overrides
		/// <summary>
		/// Visits this element in a nesting visitor
		/// </summary>
		/// <param name="visitor">Visitor to use</param>
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		/// <summary>
		/// Enumerates over each child element of this element
		/// </summary>
		/// <returns>Enumerator</returns>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// A null value clears the child and skips SetParent.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteTypeOfExpression))
				return;
			LiteTypeOfExpression sourceElement = (LiteTypeOfExpression)source;
			if (sourceElement._Expression != null)
				SetExpression(sourceElement._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// A replacement that is not a LiteExpression leaves the child null; an oldElement that
			// does not match changes nothing.
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteTypeOfExpression result = new LiteTypeOfExpression(); result.CloneDataFrom(this, options); return result; }
		/// <summary>
		/// Allows class users to call a resolution visitor's Resolve method.
		/// </summary>
		/// <param name="resolver">ISourceTreeResolver</param>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// The cast selects the resolver's typeof overload; a null resolver yields null.
			return resolver.Resolve((ITypeOfExpression)this);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Loading keeps any expression kind, like cloning and replacing.
			SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		#endregion
		#region Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfExpression; } }
		public override int ImageIndex { get { return 90; } }
		public ITypeReferenceExpression TypeReference {
			get {
				// Returns null both when there is no child and when the child is an expression
				// that is not an ITypeReferenceExpression.
				return _Expression as ITypeReferenceExpression;
			}
		}

		public IExpression Expression {
			get {
				return _Expression;
			}
		}

		#endregion
	}
} // namespace DevExpress.CodeRush.StructuralParser
