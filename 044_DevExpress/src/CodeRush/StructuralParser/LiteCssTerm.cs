/*
 * Abstract base for CSS terms that adds a delimiter and a preceding sign. Cloning and binary
 * serialization carry both values after the base element data, and subclasses such as
 * LiteCssStringLiteral append their own fields after that.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System.IO;

    internal abstract class LiteCssTerm : LiteCssElement, ICssTerm
    {
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteCssTerm liteCssTerm = source as LiteCssTerm;
            // A source that is not a term copies only the base element data.
            if (liteCssTerm == null)
                return;
            this.Delimiter = liteCssTerm.Delimiter;
            this.Sign = liteCssTerm.Sign;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Reads two bytes after the base data, delimiter first and then sign, which is the
            // order WriteData writes them. Both enum values must fit in a byte.
            this.Delimiter = (ExpressionDelimiter)reader.ReadByte();
            this.Sign = (PrecedingSign)reader.ReadByte();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write((byte)this.Delimiter);
            writer.Write((byte)this.Sign);
        }

        public ExpressionDelimiter Delimiter { get; set; }

        public PrecedingSign Sign { get; set; }
    }
}
