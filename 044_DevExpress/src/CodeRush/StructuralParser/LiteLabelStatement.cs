/*
 * Represents a labeled position in code as a leaf node whose own state is just its name. The class
 * does not override CloneDataFrom, so Clone copies the name itself after the inherited copy.
 * ReadData and WriteData only forward to LiteStatement. The node has no children, and visitor and
 * replace calls do nothing.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteLabelStatement : LiteStatement, ILabelStatement
    {
        /// <summary>
        /// This starts as an empty string rather than null, so Name can be read before anything
        /// sets it.
        /// </summary>
        private string _Name = String.Empty;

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
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteLabelStatement clone = new LiteLabelStatement();
            clone.CloneDataFrom(this, options);
            // This step is needed because the inherited CloneDataFrom does not know this field.
            // Without it, a clone would keep an empty name.
            clone._Name = _Name;
            return clone;
        }
        /// <summary>
        /// The name is stored as the element's name, ahead of the data, so the data holds only what
        /// LiteStatement writes. Keep ReadData and WriteData mirrored if fields are added.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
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
                return LanguageElementType.Label;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 85;
            }
        }
        /// <summary>
        /// This override keeps the name in this class's own field instead of any storage the base
        /// Name may use.
        /// </summary>
        public override string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public LiteLabelStatement()
        {
        }
    }
}
