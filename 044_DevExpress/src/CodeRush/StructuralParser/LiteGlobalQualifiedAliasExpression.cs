/*
 * Marks a qualified alias expression as global. It passes an empty alias name to the base, reports
 * IsGlobal as true and adds no fields of its own, so cloning and serialization rely entirely on
 * the base data.
 */
using System;
using System.IO;
using CR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser;
#pragma warning disable 1591,0168,0219,0252,0253,0414,0649,0693,0675
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteGlobalQualifiedAliasExpression : LiteQualifiedAliasExpression {
		public LiteGlobalQualifiedAliasExpression() : this(false) {
		}
		public LiteGlobalQualifiedAliasExpression(bool isModified) : base(string.Empty, isModified) {
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creating this type instead of the base type keeps the copy global; CloneDataFrom
			// then copies the base data.
			LiteGlobalQualifiedAliasExpression globalQualifiedAliasExpression = new LiteGlobalQualifiedAliasExpression();
			globalQualifiedAliasExpression.CloneDataFrom(this, options);
			return globalQualifiedAliasExpression;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override bool IsGlobal { 
			get {
				return true;
			}
		}
	}
}
