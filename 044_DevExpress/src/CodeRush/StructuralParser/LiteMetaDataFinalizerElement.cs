/*
 * Models a finalizer from meta-data on top of the method element base, changing only the reported
 * method kind. Clone builds a new finalizer and copies data through the inherited CloneDataFrom,
 * so the runtime type survives.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataFinalizerElement : LiteMetaDataMethodElement, IMethodElement {
		public LiteMetaDataFinalizerElement() {
		}
		public LiteMetaDataFinalizerElement(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFinalizerElement clone = new LiteMetaDataFinalizerElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// No IsDestructor override is made here, so that flag keeps the base value.
		/// </summary>
		public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Finalizer; } }
	}
}
