/*
 * Represents a member access expression node that holds no child elements of its own. Visiting,
 * child enumeration and child replacement do nothing, and cloning and serialization carry only the
 * base class state. ParentWith finds the enclosing with statement through the parent chain.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteMemberAccessExpression : LiteExpression, IMemberAccessExpression {
		public LiteMemberAccessExpression() : base() {
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMemberAccessExpression result = new LiteMemberAccessExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// Dispatches through the IMemberAccessExpression overload of the resolver, and a null
			// resolver yields null rather than an exception.
			return resolver.Resolve((IMemberAccessExpression)this);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		/// <summary>
		/// Null when no with-statement ancestor is found, because the as cast turns any
		/// non-IWithStatement result into null.
		/// </summary>
		public IWithStatement ParentWith { get { return GetParent(LanguageElementType.WithStatement) as IWithStatement; } }
		public override LanguageElementType ElementType {
			get { return LanguageElementType.MemberAccessExpression; }
		}
		public override int ImageIndex {
			get { return 58; }
		}
	}
}
