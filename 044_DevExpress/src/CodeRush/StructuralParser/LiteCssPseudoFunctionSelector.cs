/*
 * Models a CSS pseudo-selector that takes a function argument, adding a Param string to
 * LiteCssPseudoSelector. Cloning, binary reading and binary writing each run the base step first
 * and then handle Param, so the stream holds the base data followed by the string.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System.IO;

    internal class LiteCssPseudoFunctionSelector : LiteCssPseudoSelector, ICssPseudoFunctionSelector
    {
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // When the source is some other element type, only the base data is copied and Param
            // keeps its default.
            LiteCssPseudoFunctionSelector liteCssPseudoFunctionSelector = source as LiteCssPseudoFunctionSelector;
            if (liteCssPseudoFunctionSelector == null)
                return;
            this.Param = liteCssPseudoFunctionSelector.Param;
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssPseudoFunctionSelector pseudoFunctionSelector = new LiteCssPseudoFunctionSelector();
            pseudoFunctionSelector.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)pseudoFunctionSelector;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Must mirror WriteData: base data first, then the length-prefixed string.
            this.Param = reader.ReadString();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Param must not be null, because BinaryWriter.Write(string) throws on null.
            writer.Write(this.Param);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssPseudoFunctionSelector;
            }
        }

        public string Param { get; set; }
    }
}
