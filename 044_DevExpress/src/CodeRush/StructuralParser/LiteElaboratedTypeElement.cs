/*
 * Represents an elaborated type as a type element with an empty name, one expression child and an
 * ElaboratedKind. It extends the base type element rather than replacing it: replacement,
 * visiting, child listing, cloning and serialization each run the base logic and also handle the
 * expression. It reports that it is not a type declaration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteElaboratedTypeElement : LiteTypeElement, IElaboratedTypeElement {
		ElaboratedKind _ElaboratedKind;
		LiteExpression _Expression;
		public LiteElaboratedTypeElement() {
		}
		public LiteElaboratedTypeElement(LiteExpression expression, ElaboratedKind kind) : base(string.Empty) {
			SetExpression(expression);
			_ElaboratedKind = kind;
		}
		/// <summary>
		/// The expression is matched by reference, and any other element is passed on to the base
		/// replacement.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (object.ReferenceEquals(_Expression, oldElement)) {
				SetExpression(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		/// <summary>
		/// Gives the iterator below access to the base children, which it yields before the
		/// expression.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Parents the new expression to this element; null leaves it without an expression.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteElaboratedTypeElement))
				return;
			LiteElaboratedTypeElement element = (LiteElaboratedTypeElement)source;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
			_ElaboratedKind = element._ElaboratedKind;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteElaboratedTypeElement result = new LiteElaboratedTypeElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// After the base data the stream holds the expression and then the kind as a single byte,
		/// and ReadData reads them in the same order. Because of the byte cast, kind values above
		/// 255 would not come back unchanged.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expression);
			writer.Write((byte)_ElaboratedKind);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The restored expression goes through SetExpression so that its parent is set.
			SetExpression(Read(reader, FirstFile as SourceFile) as LiteExpression);
			_ElaboratedKind = (ElaboratedKind)reader.ReadByte();
		}
		#region IElaboratedTypeElement Members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ElaboratedType; }
		}
		public override int ImageIndex { get { return 94; } }
		public ElaboratedKind ElaboratedKind {
			get { return _ElaboratedKind; }
		}
		public IExpression Expression {
			get { return _Expression; }
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration {
			get { return false; }
		}
	}
}
