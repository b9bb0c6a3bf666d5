/*
 * Represents a remove-handler statement whose expression pair and serialization all come from
 * LiteHandlerStatement; it adds only its element type and image index.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteRemoveHandlerStatement : LiteHandlerStatement, IRemoveHandlerStatement
    {
        public LiteRemoveHandlerStatement()
        {
        }

        public LiteRemoveHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) :
            base(expression, addressOfExpression)
        {
        }

        /// <summary>
        /// Builds an empty instance with the parameterless constructor, then CloneDataFrom copies
        /// this element's data according to options.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteRemoveHandlerStatement result = new LiteRemoveHandlerStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Adds no fields of its own, so the serialized form is exactly the base's.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.RemoveHandlerStatement; }
        }

        public override int ImageIndex
        {
            get { return 58; }
        }
    }
}
