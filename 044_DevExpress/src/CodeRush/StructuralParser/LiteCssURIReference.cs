/*
 * Holds the URI string of a CSS URI reference term as a lite CSS term, copying it when cloned and
 * storing it after the base term's data in binary form.
 */
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
    class LiteCssURIReference : LiteCssTerm, ICssURIReference {
        /// <summary>
        /// Copies the base term data first, then copies the URI only when source is also a
        /// LiteCssURIReference. Any other LiteElement leaves URI unchanged.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null) return;
            base.CloneDataFrom(source, options);
            LiteCssURIReference cssURI = source as LiteCssURIReference;
            if(cssURI == null) return;
            URI = cssURI.URI;
       }

        public override LiteElement Clone(ElementCloneOptions options) {
            LiteCssURIReference result = new LiteCssURIReference();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Must read in the same order WriteData writes: base data, then the URI string.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            URI = reader.ReadString();
        }

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            writer.Write(URI);
        }
        public string URI { get; set; }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.CssURIReference; }
        }
    }
}
