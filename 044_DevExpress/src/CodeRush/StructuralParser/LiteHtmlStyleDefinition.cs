/*
 * Holds the text of an HTML style block together with its text range, as a lite HTML element. Both
 * values are copied when cloned and are written after the base element's data in binary form.
 * Public setters allow them to be changed, while the IHtmlStyleDefinition view exposes them
 * read-only.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteHtmlStyleDefinition : LiteHtmlElement, IHtmlStyleDefinition {
        string _StyleText;
        TextRange _TextRange;

        public LiteHtmlStyleDefinition() { }
        /// <summary>
        /// Base data is copied for any source, but the style text and range are copied only when
        /// source is a LiteHtmlStyleDefinition.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteHtmlStyleDefinition))
                return;
            LiteHtmlStyleDefinition casted = (LiteHtmlStyleDefinition)source;
            _TextRange = casted._TextRange;
            _StyleText = casted._StyleText;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteHtmlStyleDefinition result = new LiteHtmlStyleDefinition();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// The field order must mirror WriteData: base data, style text, then range.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            _StyleText = reader.ReadString();
            _TextRange = ReadRange(reader);
        }

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            writer.Write(_StyleText);
            WriteRange(writer, _TextRange);
        }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.HtmlStyleDefinition; }
        }

        public string StyleText {
            get {
                return _StyleText;
            }
            set {
                _StyleText = value;
            }
        }
        public TextRange TextRange {
            get { return _TextRange; }
            set { _TextRange = value; }
        }

        /// <summary>
        /// This explicit implementation has only a getter, so code holding the interface cannot
        /// change the text.
        /// </summary>
        string IHtmlStyleDefinition.StyleText {
            get { return _StyleText; }
        }
        TextRange IHtmlStyleDefinition.TextRange {
            get { return _TextRange; }
        }
    }
}
