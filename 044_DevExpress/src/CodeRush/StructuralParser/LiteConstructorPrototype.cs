/*
 * Represents a constructor prototype as a lightweight element that keeps its data and
 * serialization in the base constructor element, differing only in its reported element type and
 * in its clone type.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteConstructorPrototype : LiteConstructorElement, IMethodPrototypeElement, IMethodElement, IMemberElement, IElement, IHasAttributes, IGenericElement, IHasType, IWithParameters {
		public LiteConstructorPrototype () {
		}
		public LiteConstructorPrototype (string name)
			: base(name) {
		}
		public LiteConstructorPrototype (string name, LiteConstructorInitializerElement initializer)
			: base(name, initializer) {
		}
		/// <summary>
		/// No fields are added here, so reading and writing defer wholly to the base and stay in
		/// matching order.
		/// </summary>
		public override void ReadData (System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData (System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone (ElementCloneOptions options) {
			// Creating this type rather than the base keeps the clone reporting
			// ConstructorPrototype; the state is then copied with the given options.
			LiteConstructorPrototype clone = new LiteConstructorPrototype();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstructorPrototype; } }
	}
}
