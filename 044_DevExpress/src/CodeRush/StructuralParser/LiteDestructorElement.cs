/*
 * Models a destructor as a method element with no extra data. Cloning creates a new destructor and
 * copies through the base, reading and writing add nothing, and IsDestructor and MethodType report
 * it as a destructor.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Serializable]
	class LiteDestructorElement : LiteMethodElement {
		public LiteDestructorElement()
			: base() {
		}
		public LiteDestructorElement(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteDestructorElement result = new LiteDestructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override bool IsDestructor {
			get { return true; }
		}
		public override MethodTypeEnum MethodType {
			get { return MethodTypeEnum.Destructor; }
		}
	}
}
