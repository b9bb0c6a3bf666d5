/*
 * Represents a cast expression with two children: the type being cast to and the target expression
 * being converted. SetTypeReference and SetTarget each store a child and make this element its
 * parent, and the constructor, cloning, replacement and reading all route through them. Visiting
 * and child enumeration take the type reference first and the target second, skipping whichever is
 * null. Serialization writes the target before the type reference, and reading follows that order.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteTypeCastExpression : LiteExpression, ITypeCastExpression {
		LiteTypeReferenceExpression _TypeReference;
		LiteExpression _Target;
		#region Constructors
		public LiteTypeCastExpression() : base() { }
		public LiteTypeCastExpression(LiteTypeReferenceExpression typeReference, LiteExpression target) : base() {
			SetTypeReference(typeReference);
			SetTarget(target);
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
			if (_Target != null)
				visitor.Visit(_Target);
		}
		/// <summary>
		/// Enumerates over each child element of this element
		/// </summary>
		/// <returns>Enumerator</returns>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeReference != null)
				yield return _TypeReference;
			if (_Target != null)
				yield return _Target;
		}
		/// <summary>
		/// A null value clears the type reference and skips SetParent.
		/// </summary>
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference) {
			_TypeReference = typeReference;
			if (_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		protected void SetTarget(LiteExpression target) {
			_Target = target;
			if (_Target == null)
				return;
			_Target.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteTypeCastExpression))
				return;
			LiteTypeCastExpression sourceElement = (LiteTypeCastExpression)source;
			// Each child is cloned separately, so a source missing one child leaves that slot in
			// this element as it was.
			if (sourceElement._TypeReference != null)
				SetTypeReference(sourceElement._TypeReference.Clone(options) as LiteTypeReferenceExpression);
			if (sourceElement._Target != null)
				SetTarget(sourceElement._Target.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The type reference is checked first; a replacement of the wrong kind becomes null
			// through the as cast, and an oldElement that matches neither child changes nothing.
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
			else if (_Target == oldElement)
				SetTarget(newElement as LiteExpression);
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteTypeCastExpression result = new LiteTypeCastExpression(); result.CloneDataFrom(this, options); return result; }
		/// <summary>
		/// Allows class users to call a resolution visitor's Resolve method.
		/// </summary>
		/// <param name="resolver">ISourceTreeResolver</param>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			// The cast selects the resolver's type-cast overload; a null resolver yields null.
			return resolver.Resolve((ITypeCastExpression)this);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// Target is written before TypeReference, the reverse of the visiting order; ReadData
			// reads them in this same order, and changing the order on one side alone would
			// misread the stream.
			LiteElement.Write(writer, _Target);
			LiteElement.Write(writer, _TypeReference);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			SetTarget((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			// Each direct cast throws InvalidCastException if the stream holds an element of
			// another kind at that position.
			SetTypeReference((LiteTypeReferenceExpression)LiteElement.Read(reader, FirstSourceFile));
		}
		#endregion
		#region Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCastExpression; } }
		public override int ImageIndex { get { return 89; } }
		public ITypeReferenceExpression TypeReference {
			get {
				return _TypeReference;
			}
		}
		public IExpression Target {
			get {
				return _Target;
			}
		}
		#endregion
	}
} // namespace DevExpress.CodeRush.StructuralParser
