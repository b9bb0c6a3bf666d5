/*
 * A method node kind with no data of its own. Clone is overridden so copies keep this runtime
 * type, and ReadData and WriteData only delegate, so the binary layout is the base method's.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteProcedureElement : LiteMethodElement {
		public LiteProcedureElement() {
		}
        public LiteProcedureElement(string name)
            : base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteProcedureElement procedureElement = new LiteProcedureElement();
			procedureElement.CloneDataFrom(this, options);
			return procedureElement;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
	}
}
