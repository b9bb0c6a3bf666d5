/*
 * Keeps a bit-field size expression as an extra child of a LiteFieldElement and reports IsBitField
 * as true. Setting, replacing, cloning and reading the size all go through SetBitFieldSize, so the
 * size's parent link always points back to this node. Every traversal and serialization step runs
 * the base part first and the size second. The size therefore appears last among the children and
 * last in the binary data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
   /// <summary>
   /// Field element with a bit-field size expression; it reports the same ElementType as the
   /// parsed volatile bit field.
   /// </summary>
   [Serializable]
   class LiteBitFieldVolatile : LiteFieldElement {
      /// <summary>
      /// Optional; null means no size was given, and every method below checks for it.
      /// </summary>
      LiteExpression _BitFieldSize;
      public LiteBitFieldVolatile() { }
      public LiteBitFieldVolatile(string name, LiteTypeReferenceExpression type, LiteExpression size)
         : base(name, type) {
         SetBitFieldSize(size);
      }
      protected void SetBitFieldSize(LiteExpression expression) {
         _BitFieldSize = expression;
         if (_BitFieldSize == null)
            return;
         _BitFieldSize.SetParent(this);
      }
      /// <summary>
      /// Returns early for a null source. For a source of another type it copies only the base data
      /// and keeps this node's own size.
      /// </summary>
      protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
         if (source == null)
            return;
         base.CloneDataFrom(source, options);
         if (!(source is LiteBitFieldVolatile))
            return;
         LiteBitFieldVolatile sourceElement = (LiteBitFieldVolatile)source;
         if (sourceElement._BitFieldSize != null)
            SetBitFieldSize(sourceElement._BitFieldSize.Clone(options) as LiteExpression);
      }
      protected override void Accept(IElementVisitor visitor) {
         base.Accept(visitor);
         if (_BitFieldSize != null)
            visitor.Visit(_BitFieldSize);
      }
      /// <summary>
      /// Lets the iterator below enumerate the base children without calling base from inside an
      /// iterator body, which C# compiles into a separate type.
      /// </summary>
      IEnumerable<IElement> GetBaseAllChildren() {
         return base.GetAllChildren();
      }
      protected override IEnumerable<IElement> GetAllChildren() {
         foreach (IElement item in GetBaseAllChildren())
            yield return item;
         if (_BitFieldSize != null)
            yield return _BitFieldSize;
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override LiteElement Clone(ElementCloneOptions options) {
         LiteBitFieldVolatile result = new LiteBitFieldVolatile();
         result.CloneDataFrom(this, options);
         return result;
      }
      /// <summary>
      /// Matching is by reference, so an equal but distinct expression is not treated as the size
      /// and goes to the base instead.
      /// </summary>
      public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
         if (ReferenceEquals(_BitFieldSize, oldElement)) {
            SetBitFieldSize(newElement as LiteExpression);
            return;
         }
         base.ReplaceChild(oldElement, newElement);
      }
      /// <summary>
      /// The order must mirror WriteData: the base fields, then the size, read with the first file
      /// cast to SourceFile, which is null when the cast fails.
      /// </summary>
      public override void ReadData(BinaryReader reader) {
         base.ReadData(reader);
         SetBitFieldSize((LiteExpression)Read(reader, FirstFile as SourceFile));
      }
      public override void WriteData(BinaryWriter writer) {
         base.WriteData(writer);
         Write(writer, _BitFieldSize);
      }
      public override DevExpress.CodeRush.StructuralParser.LanguageElementType ElementType {
         get { return LanguageElementType.BitFieldVolatile; }
      }
      public override bool IsBitField {
         get { return true; }
      }
      public override IExpression BitFieldSize {
         get { return _BitFieldSize; }
      }
   }
}
