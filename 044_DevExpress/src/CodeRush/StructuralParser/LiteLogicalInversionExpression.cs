/*
 * Models a logical-inversion unary expression as a thin specialization of the unary operator node.
 * The constructors fix the operator kind, while cloning, resolving and binary serialization all go
 * to the base class, so the node adds only its element-type tag.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;
	
	[Serializable]
	internal class LiteLogicalInversionExpression : LiteUnaryOperatorExpression, ILogicalInversionExpression {
		public LiteLogicalInversionExpression() : base() {
		}

		/// <summary>
		/// Builds the prefix form by passing isPost as false.
		/// </summary>
		public LiteLogicalInversionExpression(LiteExpression unaryExpression) : base(unaryExpression, false, UnaryOperatorType.LogicalInversion) {
		}

		public LiteLogicalInversionExpression(LiteExpression unaryExpression, Boolean isPost) : base(unaryExpression, isPost, UnaryOperatorType.LogicalInversion) {
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The copy is created empty and then filled by CloneDataFrom, so it keeps this
			// concrete type.
			LiteLogicalInversionExpression result = new LiteLogicalInversionExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this as ILogicalInversionExpression);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.LogicalInversionExpression; }
		}
	}
}
