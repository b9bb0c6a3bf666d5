/*
 * A struct element that reports LanguageElementType.ValueStruct. Constructors and serialization
 * pass straight to the struct element, so no extra data is stored.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteValueStructElement : LiteStructElement, IValueStructElement
    {
        public LiteValueStructElement()
            : base()
        {

        }

        public LiteValueStructElement(string name)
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

            // The clone is created as a LiteValueStructElement and filled by CloneDataFrom, so it
            // keeps the ValueStruct element type along with the copied struct data.
            LiteValueStructElement clone = new LiteValueStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion

        #region IElement Members
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.ValueStruct;
            }
        }

        #endregion
    }
}
