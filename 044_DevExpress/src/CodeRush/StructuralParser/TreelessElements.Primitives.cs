/*
 * Supplies the shared behaviour of literal expressions. Each literal is a leaf with no children,
 * so visiting, child enumeration and replacement do nothing, and the literal text in Name is the
 * only thing stored beyond base data. Subclasses supply Value and PrimitiveType, and the
 * IsBooleanLiteral, IsStringLiteral, IsCharLiteral and IsNullLiteral flags are all derived from
 * that PrimitiveType.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	#region LitePrimitiveExpressionBase

	[
	Serializable
	]
	abstract class LitePrimitiveExpressionBase : LiteExpression, IPrimitiveExpression {
		string _Name;
		/// <summary>The literal as written (a string's with its quotes), as the parsed literal names it.</summary>
		public override string Name {
			// Unset text reads as an empty string rather than null.
			get { return _Name ?? string.Empty; }
			set { _Name = value; }
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			if (source is LitePrimitiveExpressionBase)
				_Name = ((LitePrimitiveExpressionBase)source)._Name;
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		/// <summary>
		/// Without a resolver null is returned; otherwise the resolver decides the result.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.LiteralExpression; }
		}
		public override int ImageIndex {
			get { return 97; }
		}
		public bool IsBooleanLiteral { get { return PrimitiveType == PrimitiveType.Bool; } }
		public bool IsStringLiteral { get { return PrimitiveType == PrimitiveType.String; } }
		public bool IsCharLiteral { get { return PrimitiveType == PrimitiveType.Char; } }
		public bool IsNullLiteral { get { return PrimitiveType == PrimitiveType.Null; } }
		/// <summary>
		/// Assignment is ignored here, so only a subclass that overrides the property can report or
		/// record a verbatim string; IsInterpolatedString below works the same way.
		/// </summary>
		public virtual bool IsVerbatimString {
			get { return false; }
			set { }
		}
		public virtual bool IsInterpolatedString {
			get { return false; }
			set { }
		}
		#region IPrimitiveExpression
		public abstract object Value { get; set; }
		public abstract PrimitiveType PrimitiveType { get; }
		#endregion
	}

	#endregion
}
