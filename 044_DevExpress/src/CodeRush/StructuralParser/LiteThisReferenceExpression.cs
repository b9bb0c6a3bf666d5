#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// A reference to the current instance; it has no children, only a name.
	/// </summary>
	[Serializable]
	internal class LiteThisReferenceExpression : LiteExpression, IThisReferenceExpression {
		string _Name;
		#region Constructors
		public LiteThisReferenceExpression() : base() { }
		public LiteThisReferenceExpression(string name) : base() { _Name = name; }
		#endregion
		#region Element Overrides
		/// <summary>
		/// Visits this element in a nesting visitor
		/// </summary>
		/// <param name="visitor">Visitor to use</param>
		protected override void Accept(IElementVisitor visitor) { }
		/// <summary>
		/// Enumerates over each child element of this element
		/// </summary>
		/// <returns>Enumerator</returns>
		protected override IEnumerable<IElement> GetAllChildren() { yield break; }
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A name is copied only from another this-reference, though the base data is copied
			// from any source.
			if (!(source is LiteThisReferenceExpression))
				return;
			// Read through the virtual Name property of the source, which for this type returns
			// its stored field.
			_Name = source.Name;
		}
		/// <summary>
		/// There are no children, so there is nothing to replace.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteThisReferenceExpression result = new LiteThisReferenceExpression(); result.CloneDataFrom(this, options); return result; }
		/// <summary>
		/// Allows class users to call a resolution visitor's Resolve method.
		/// </summary>
		/// <param name="resolver">ISourceTreeResolver</param>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// The cast picks the this-reference overload on the resolver.
			return resolver.Resolve((IThisReferenceExpression)this);
		}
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
		public override LanguageElementType ElementType { get { return LanguageElementType.ThisReferenceExpression; } }
		public override int ImageIndex { get { return 99; } }
		#endregion
	}
} // namespace DevExpress.CodeRush.StructuralParser
