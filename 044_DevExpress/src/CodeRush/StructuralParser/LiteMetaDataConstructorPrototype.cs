/*
 * Marks a meta-data constructor as a prototype. It inherits all constructor data and behavior and
 * differs only in reporting the method-prototype element type and in cloning to its own type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataConstructorPrototype : LiteMetaDataConstructorElement, IMethodPrototypeElement {
		public LiteMetaDataConstructorPrototype() {
		}
		public LiteMetaDataConstructorPrototype(string name)
			: base(name) {
		}
		#region Meta-Data
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creating the derived type keeps a clone a prototype, where the inherited Clone would
			// give a plain constructor element.
			LiteMetaDataConstructorPrototype clone = new LiteMetaDataConstructorPrototype();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion Meta-Data
		#region IMethodPrototype
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
		#endregion
	}
}
