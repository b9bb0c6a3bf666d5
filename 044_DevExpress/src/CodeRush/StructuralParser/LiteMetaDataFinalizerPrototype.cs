/*
 * Turns a meta-data finalizer into a prototype that reports the method-prototype element type
 * while keeping the finalizer method kind. Its Clone creates the prototype type so that copies
 * stay prototypes, and all other data comes from the finalizer element.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataFinalizerPrototype : LiteMetaDataFinalizerElement, IMethodPrototypeElement {
		public LiteMetaDataFinalizerPrototype() {
		}
		public LiteMetaDataFinalizerPrototype(string name)
			: base(name) {
		}
		#region Meta-Data
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFinalizerPrototype clone = new LiteMetaDataFinalizerPrototype();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion Meta-Data
		#region IMethodPrototype
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
		#endregion
	}
}
