/*
 * Turns a meta-data destructor into a prototype that reports the method-prototype element type.
 * All data, flags and serialization come from the destructor element, whose read and write
 * overrides are called unchanged.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataDestructorPrototype : LiteMetaDataDestructorElement, IMethodPrototypeElement {
		public LiteMetaDataDestructorPrototype() {
		}
		public LiteMetaDataDestructorPrototype(string name)
			: base(name) {
		}
		#region Meta-Data
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creates the prototype type so the clone keeps reporting MethodPrototype.
			LiteMetaDataDestructorPrototype clone = new LiteMetaDataDestructorPrototype();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#region Serialization Support
		/// <summary>
		/// Writes exactly what the base writes, so ReadData must read back the same layout in the
		/// same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion Serialization Support
		#endregion Meta-Data
		#region IMethodPrototype
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
		#endregion

	}
}
