/*
 * Represents a binary expression whose operator is a logical one. The constructor converts the
 * logical operator into the shared binary operator value, and LogicalOperator converts it back.
 * Only the base class stores the operator, and its serialization covers it, while cloning,
 * resolving and reading or writing all go to the base.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;

	[Serializable]
	internal class LiteLogicalOperationExpression : LiteBinaryOperatorExpression, ILogicalOperationExpression {
		public LiteLogicalOperationExpression() : base() {
		}
		public LiteLogicalOperationExpression(LiteExpression leftSide, LogicalOperator op, LiteExpression rightSide) : base(leftSide, rightSide) {
			BinaryOperator = LogicalOperation.GetBinaryOperatorType(op);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteLogicalOperationExpression result = new LiteLogicalOperationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this as ILogicalOperationExpression);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.LogicalOperationExpression; }
		}
		public LogicalOperator LogicalOperator{
			// Computed from BinaryOperator on every read, so it follows any change made to the
			// base operator.
			get { return LogicalOperation.GetLogicalOperatorType(BinaryOperator); }
		}
	}
}
