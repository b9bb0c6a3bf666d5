/*
 * Represents a goto statement as a leaf node, and the only state it adds to LiteFlowBreakStatement
 * is the text of its target label. Clone and CloneDataFrom copy the label after the base data.
 * WriteData appends the label to the base stream and ReadData reads it back, so both must keep the
 * same order. The node has no children, and visitor and replace calls do nothing.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteGotoStatement : LiteFlowBreakStatement, IGotoStatement
    {
        /// <summary>
        /// This is null until it is set, cloned or read.
        /// </summary>
        private string _Label;

        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            base.CloneDataFrom(source, options);
            LiteGotoStatement statement = source as LiteGotoStatement;
            if (statement == null)
            {
                return;
            }
            // Reading through the Label property gives the same value as the field, because the
            // getter returns _Label unchanged.
            _Label = statement.Label;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteGotoStatement clone = new LiteGotoStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // ReadString reads the length-prefixed string that BinaryWriter.Write(string) produced
            // in WriteData.
            _Label = reader.ReadString();
        }
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            // BinaryWriter.Write(string) throws ArgumentNullException on null, so Label must be
            // set before this node is written.
            writer.Write(_Label);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Goto;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 84;
            }
        }
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
            }
        }
        public LiteGotoStatement()
        {
        }
    }
}
