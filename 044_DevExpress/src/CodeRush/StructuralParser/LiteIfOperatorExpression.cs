/*
 * A lightweight conditional expression node built from a condition and a false expression, passing
 * null as the base class's middle operand; cloning and binary serialization rely on the base.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteIfOperatorExpression : LiteConditionalExpression, IIfOperatorExpression
	{
		public LiteIfOperatorExpression() : base() {}

		/// <summary>
		/// The middle base argument is null, so this form never holds that operand.
		/// </summary>
		public LiteIfOperatorExpression(LiteExpression condition, LiteExpression falseExpression)
			: base(condition, null, falseExpression) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIfOperatorExpression clone = new LiteIfOperatorExpression();
			// The clone starts empty and gets its data copied from this node.
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#region WriteData
		public override void WriteData(BinaryWriter writer) {
			// Writes only base data, so ReadData must mirror it.
			base.WriteData(writer);
		}
		#endregion
		#region ReadData
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		#region ElementType
		public override LanguageElementType ElementType { get { return LanguageElementType.IfOperatorExpression; }}
		#endregion
	}
}
