/*
 * Stores a literal value together with its primitive type code and has no child elements. Cloning
 * copies both fields after the base data, and serialization writes the type code as one byte
 * followed by the value, which is encoded by LitePrimitiveExpression according to that type. The
 * base class derives the literal-kind flags from PrimitiveType.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataPrimitiveExpression : LiteMetaDataPrimitiveExpressionBase
    {
        /// <summary>
        /// Shared by reference between clones, since CloneDataFrom assigns the object directly.
        /// </summary>
        private object _Value;
        private PrimitiveType _PrimitiveType;
        /// <summary>
        /// Leaves the value null and the type code at its default until CloneDataFrom or ReadData
        /// runs.
        /// </summary>
        public LiteMetaDataPrimitiveExpression()
        {
        }
        public LiteMetaDataPrimitiveExpression(PrimitiveType type, object value)
        {
            _PrimitiveType = type;
            _Value = value;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataPrimitiveExpression))
                return;
            LiteMetaDataPrimitiveExpression newSource = (LiteMetaDataPrimitiveExpression)source;
            _PrimitiveType = newSource._PrimitiveType;
            _Value = newSource._Value;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataPrimitiveExpression result = new LiteMetaDataPrimitiveExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The type code must be read before the value, because ReadValue decodes the value
            // according to it.
            _PrimitiveType = (PrimitiveType)reader.ReadByte();
            _Value = LitePrimitiveExpression.ReadValue(reader, _PrimitiveType);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Stored as one byte, so only type codes from 0 to 255 round-trip.
            writer.Write((byte)_PrimitiveType);
            // Writes the value in the encoding chosen by the type code, matching ReadValue on the
            // read side.
            LitePrimitiveExpression.WriteValue(writer, _PrimitiveType, _Value);
        }
        public override object Value
        {
            get { return _Value; }
        }
        public override PrimitiveType PrimitiveType
        {
            get { return _PrimitiveType; }
        }
    }
}
