/*
 * Represents a sizeof expression that holds one child expression for the measured type.
 * SetTypeReference is the single path that stores the child and makes this element its parent, and
 * the constructor, cloning, replacement and reading all go through it. Visiting and child
 * enumeration yield that child only when it is set. WriteData and ReadData store it after the base
 * data, in the same order.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteSizeOfExpression : LiteExpression, ISizeOfExpression {
		LiteExpression _TypeReference;
		#region Constructors
		public LiteSizeOfExpression() : base() { }
		public LiteSizeOfExpression(LiteExpression typeReference) {
			SetTypeReference(typeReference);
		}
		#endregion
		#region Element Overrides
		/// <summary>
		/// Visits this element in a nesting visitor
		/// </summary>
		/// <param name="visitor">Visitor to use</param>
		protected override void Accept(IElementVisitor visitor) {
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		/// <summary>
		/// Enumerates over each child element of this element
		/// </summary>
		/// <returns>Enumerator</returns>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeReference != null)
				yield return _TypeReference;
		}
		/// <summary>
		/// A null value clears the child without setting any parent link.
		/// </summary>
		protected void SetTypeReference(LiteExpression typeReference) {
			_TypeReference = typeReference;
			if (_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteSizeOfExpression))
				return;
			LiteSizeOfExpression sourceElement = (LiteSizeOfExpression)source;
			if (sourceElement._TypeReference != null)
				SetTypeReference(sourceElement._TypeReference.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only a match on the current child is replaced; a new element that is not a
			// LiteExpression leaves the child null, and any other oldElement is ignored.
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteExpression);
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteSizeOfExpression result = new LiteSizeOfExpression(); result.CloneDataFrom(this, options); return result; }
		/// <summary>
		/// Allows class users to call a resolution visitor's Resolve method.
		/// </summary>
		/// <param name="resolver">ISourceTreeResolver</param>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// The cast selects the resolver's sizeof overload; a null resolver yields null.
			return resolver.Resolve((ISizeOfExpression)this);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _TypeReference);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The direct cast throws InvalidCastException if the element read is not a
			// LiteExpression; a null read passes through and leaves no child.
			SetTypeReference((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		#endregion
		#region Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.SizeOfExpression; } }
		public override int ImageIndex { get { return 18; } }
		public IExpression TypeReference {
			get {
				return _TypeReference;
			}
		}
		#endregion
	}
} // namespace DevExpress.CodeRush.StructuralParser
