/*
 * Represents a stop statement as a leaf node with no state of its own beyond
 * LiteFlowBreakStatement. ReadData and WriteData only forward to the base, so its stream format is
 * the base format. Clone depends entirely on the inherited CloneDataFrom. The node has no
 * children, and visitors and child replacement are ignored.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteStopStatement : LiteFlowBreakStatement, IStopStatement
    {
        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteStopStatement clone = new LiteStopStatement();
            // No fields are declared here, so the inherited copy is all the clone needs.
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override int ImageIndex
        {
            get
            {
                return 88;
            }
        }
        public override void ReadData(System.IO.BinaryReader reader)
        {
            // Any field added later must be read here in the same order WriteData writes it.
            base.ReadData(reader);
        }
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Stop;
            }
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        public LiteStopStatement()
        {
        }
    }
}
