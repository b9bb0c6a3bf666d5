/*
 * Describes a destructor declared without a body. It takes IsDestructor and the Destructor method
 * type from LiteDestructorElement and changes only the reported element type.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Destructor declared as a prototype, with no body. Its element type is DestructorPrototype.
	/// </summary>
	[System.Serializable]
	class LiteDestructorPrototype : LiteDestructorElement, IMethodPrototypeElement {
		public LiteDestructorPrototype()
			: base() {
		}
		public LiteDestructorPrototype(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteDestructorPrototype result = new LiteDestructorPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// No fields are added, so the stored bytes match a destructor's.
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
