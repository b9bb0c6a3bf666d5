/*
 * A method node marking a type initializer that stores nothing beyond LiteMethodElement and keeps
 * its binary layout. Clone is overridden so copies stay this type. Both IsTypeInitializer and
 * IsConstructor return true, so checks for either flag match it.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteTypeInitializerElement : LiteMethodElement {
		public LiteTypeInitializerElement() {
		}
        public LiteTypeInitializerElement(string name)
            : base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypeInitializerElement typeInitializerElement = new LiteTypeInitializerElement();
			typeInitializerElement.CloneDataFrom(this, options);
			return typeInitializerElement;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override bool IsTypeInitializer { get { return true; } }
		public override bool IsConstructor { get { return true; } }
	}
}
