/*
 * A procedure node that reports ElementType Prototype and adds IMethodPrototypeElement. Its data
 * and binary layout are LiteProcedureElement's unchanged. Clone builds a LiteProcedurePrototype,
 * so copies keep the prototype kind.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteProcedurePrototype : LiteProcedureElement, IMethodPrototypeElement {
		public LiteProcedurePrototype() {
		}
        public LiteProcedurePrototype(string name)
            : base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteProcedurePrototype prototypeElement = new LiteProcedurePrototype();
			prototypeElement.CloneDataFrom(this, options);
			return prototypeElement;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Prototype; } }
	}
}
