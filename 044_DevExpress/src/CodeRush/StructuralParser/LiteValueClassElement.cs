/*
 * A class element that reports LanguageElementType.ValueClass. Construction and serialization
 * delegate to the class element, so WriteData and ReadData add nothing to the stream.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteValueClassElement : LiteClassElement, IValueClassElement
    {
        public LiteValueClassElement()
            : base()
        {

        }

        public LiteValueClassElement(string name)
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

            // Creating this subclass before CloneDataFrom copies the inherited data keeps the
            // clone reporting ValueClass instead of a base element type.
            LiteValueClassElement clone = new LiteValueClassElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion

        #region IElement Members
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.ValueClass;
            }
        }

        #endregion
    }
}
