/*
 * A serializable lightweight reference-expression element that adds no fields of its own. It
 * relies on its base for construction, data copying and binary serialization, and differs only in
 * the element type it reports.
 */
using System;
using System.ComponentModel;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteAggregateElementReferenceExpression : LiteElementReferenceExpression {
	#region Contruction
		public LiteAggregateElementReferenceExpression()
		: base() {
		}
		/// <summary>
		/// Calls the two-argument constructor with isModified set to false.
		/// </summary>
		public LiteAggregateElementReferenceExpression(string name)
			: this(name, false) {
		}
		public LiteAggregateElementReferenceExpression(string name, bool isModified)
			: base(name, isModified) {
		}
	#endregion
	#region Cloning
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creating an empty instance of this class before CloneDataFrom copies the base data
			// keeps the copy's reported element type.
			LiteAggregateElementReferenceExpression result = new LiteAggregateElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
	#endregion	
	#region Self Serialization		
		/// <summary>
		/// Writes only base data, so ReadData must read it back in the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
	#endregion
	#region Runtime Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateElementReferenceExpression; } }
	#endregion
	}
}
