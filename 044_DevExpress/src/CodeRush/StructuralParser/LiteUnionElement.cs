/*
 * A class element that reports LanguageElementType.Union. Its constructors, WriteData and ReadData
 * pass straight to the class element, so the stored data is the base data.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteUnionElement : LiteClassElement, IUnionElement
    {
        public LiteUnionElement()
            : base()
        {

        }

        public LiteUnionElement(string name)
            : base(name)
        {

        }
        #region LiteElement Members
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {

            // An empty LiteUnionElement is filled by the inherited CloneDataFrom, so the copy is
            // again a union element rather than a plain class element.
            LiteUnionElement clone = new LiteUnionElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion

        #region IElement Members
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Union;
            }
        }

        #endregion
    }
}
