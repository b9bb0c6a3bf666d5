/*
 * Describes a finalizer method. It leaves IsDestructor to LiteMethodElement and changes only
 * MethodType, so reading, writing and cloning keep the method base's data and layout.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Finalizer method node. It differs from its base only in MethodType, which is Finalizer.
	/// </summary>
	[System.Serializable]
	class LiteFinalizerElement : LiteMethodElement {
		public LiteFinalizerElement()
			: base() {
		}
		public LiteFinalizerElement(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFinalizerElement result = new LiteFinalizerElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		/// <summary>
		/// Finalizer is the only value that sets this class apart from a plain LiteMethodElement.
		/// </summary>
		public override MethodTypeEnum MethodType {
			get { return MethodTypeEnum.Finalizer; }
		}
	}
}
