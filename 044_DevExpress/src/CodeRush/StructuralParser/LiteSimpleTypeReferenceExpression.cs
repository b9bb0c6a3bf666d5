/*
 * Represents a type reference made of a single name, with no child elements and no type arguments;
 * the generic subclass adds the argument list on top of it. Its only own state is the name, which
 * the constructor sets, CloneDataFrom copies and Name exposes.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteSimpleTypeReferenceExpression : LiteTypeReferenceExpression {
		string _Name;

		#region Constructors
		public LiteSimpleTypeReferenceExpression() : base() { }
		public LiteSimpleTypeReferenceExpression(string name) : base() {
			_Name = name;
		}
		#endregion
		#region Element Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// When the source is not of this type, only its base data is copied and this element
			// keeps its own name.
			if (!(source is LiteSimpleTypeReferenceExpression))
				return;
			LiteSimpleTypeReferenceExpression sourceElement = (LiteSimpleTypeReferenceExpression)source;
			_Name = sourceElement._Name;
		}
		/// <summary>
		/// There is nothing to replace, because this element holds no child elements.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
		/// <summary>
		/// Resolves this element using the given resolver.
		/// </summary>
		/// <param name="resolver">An ISourceTreeResolver to use.</param>
		/// <returns>An IElement or null.</returns>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// The cast selects the resolver's type-reference overload; a null resolver yields
			// null.
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteSimpleTypeReferenceExpression result = new LiteSimpleTypeReferenceExpression(); result.CloneDataFrom(this, options); return result; }
		/// <summary>
		/// Ignored here, so type arguments are kept only by types that override this, such as the
		/// generic subclass.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) { }
		/// <summary>
		/// Adds nothing to the base stream, so this override does not write the name.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		#region Properties
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		#endregion
	}
} // namespace DevExpress.CodeRush.StructuralParser
