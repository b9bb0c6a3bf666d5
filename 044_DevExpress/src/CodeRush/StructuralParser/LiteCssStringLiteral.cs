/*
 * Models a CSS string literal term: a LiteCssTerm that adds a Value string. Cloning, binary
 * reading and binary writing run the term's base step, which covers delimiter and sign, and then
 * handle Value. The serialized layout is therefore the base data followed by the string.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System.IO;

    internal class LiteCssStringLiteral : LiteCssTerm, ICssStringLiteral, ICssTerm
    {
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteCssStringLiteral liteCssStringLiteral = source as LiteCssStringLiteral;
            // When the source is some other element type, only the base term data is copied and
            // Value keeps its default.
            if (liteCssStringLiteral == null)
                return;
            this.Value = liteCssStringLiteral.Value;
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssStringLiteral cssStringLiteral = new LiteCssStringLiteral();
            cssStringLiteral.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)cssStringLiteral;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            this.Value = reader.ReadString();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Value must not be null, because BinaryWriter.Write(string) throws on null. ReadData
            // reads the value back with ReadString in the same position.
            writer.Write(this.Value);
        }

        public string Value { get; set; }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssStringLiteral;
            }
        }
    }
}
