/*
 * Models a constructor read from meta-data by reusing the method element base for its data,
 * visiting, children and cloning, with the method kind fixed to constructor. Clone creates an
 * empty instance and fills it through CloneDataFrom, which adds nothing beyond the base copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataConstructorElement : LiteMetaDataMethodElement, IMethodElement {
		public LiteMetaDataConstructorElement() {
		}
		public LiteMetaDataConstructorElement(string name)
			: base(name) {
		}
		#region IMethod
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			// A null source leaves this element unchanged, and the base copy runs only for a
			// non-null source.
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataConstructorElement))
				return;
			LiteMetaDataConstructorElement constructor = (LiteMetaDataConstructorElement)source;
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
		}
		/// <summary>
		/// The base call is made here, outside the iterator body, because base access from inside
		/// an iterator gives unverifiable code.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			// Yields the base children unchanged and in the same order.
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
		}
		#endregion IMethod
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataConstructorElement clone = new LiteMetaDataConstructorElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override bool IsConstructor { get { return true; } }
		public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Constructor; } }
		/// <summary>
		/// Always null, so callers never get an initializer from a meta-data constructor.
		/// </summary>
		public IConstructorInitializerElement Initializer { get { return null; } }
	}
}
