/*
 * Describes a finalizer declared without a body. MethodType is still Finalizer, taken from
 * LiteFinalizerElement, while ElementType reports DestructorPrototype, so element-type checks
 * treat it as a destructor prototype.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Finalizer prototype. It reports the same DestructorPrototype element type as the destructor
	/// prototype.
	/// </summary>
	[System.Serializable]
	class LiteFinalizerPrototype : LiteFinalizerElement, IMethodPrototypeElement {
		public LiteFinalizerPrototype()
			: base() {
		}
		public LiteFinalizerPrototype(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFinalizerPrototype result = new LiteFinalizerPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// No fields are added here, so the stored bytes match a LiteFinalizerElement's.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.DestructorPrototype; }
		}
	}
}
