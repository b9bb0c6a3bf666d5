/*
 * Function prototype read from metadata: it clones by building an empty instance and copying data
 * into it, and always reports itself as a function prototype.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataFunctionPrototype : LiteMetaDataFunctionElement, IMethodPrototypeElement {
		public LiteMetaDataFunctionPrototype() { }
		public LiteMetaDataFunctionPrototype(string name, ITypeReferenceExpression type) : base(name, type) { }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Starts from the parameterless constructor; CloneDataFrom then fills the copy from
			// this element using the given options.
			LiteMetaDataFunctionPrototype result = new LiteMetaDataFunctionPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Fixed for every instance, overriding whatever the base class reports.
		/// </summary>
		public override LanguageElementType ElementType {
			get { return LanguageElementType.FunctionPrototype; }
		}
	}
}
