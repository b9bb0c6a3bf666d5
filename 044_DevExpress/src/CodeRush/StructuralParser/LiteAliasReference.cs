/*
 * Marks a lite namespace reference as an alias: it reuses the base constructor and binary data,
 * and only overrides cloning and IsAlias.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteAliasReference : LiteNamespaceReference {
		public LiteAliasReference() {}
		public LiteAliasReference(LiteElementReferenceExpression nameExpression, LiteExpression expression)
			:
			base(nameExpression, expression) { }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creating this exact type, rather than calling the base Clone, keeps IsAlias true on
			// the copy.
			LiteAliasReference result = new LiteAliasReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			// The base class writes everything, so ReadData and WriteData must stay symmetric with
			// it.
			base.WriteData(writer);
			//No own members
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			//No own members
		}
		public override bool IsAlias {
			get {
				return true;
			}
		}
	}
}
