/*
 * Represents a break statement as a leaf node of the lightweight element tree. It has no children,
 * ignores visitors and child replacement, and adds nothing of its own to binary serialization, so
 * reading and writing go wholly to the base flow-break data. Cloning builds a fresh instance and
 * copies the base data through CloneDataFrom.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteBreakStatement : LiteFlowBreakStatement, IBreakStatement
    {
        public LiteBreakStatement()
            : base()
        {
        }
        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            // Yields nothing, so enumerating the children of a break always produces an empty
            // sequence.
            yield break;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var clone = new LiteBreakStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.BreakStatement; }
        }
        public override int ImageIndex
        {
            get { return 83; }
        }
    }
}
