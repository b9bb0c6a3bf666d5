/*
 * Holds the charset text of a CSS charset declaration and carries it through cloning and binary
 * serialization. Clone builds an empty instance, then copies the base data and the charset.
 * WriteData writes the base data before the charset string, and ReadData must read them back in
 * that same order.
 */
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS charset declaration.
	/// </summary>
	internal class LiteCssCharsetDeclaration : LiteCssElement, ICssCharsetDeclaration {
		#region Constructors
		public LiteCssCharsetDeclaration()
			: base() {
		}
		public LiteCssCharsetDeclaration(string charset)
			: base() {
			Charset = charset;
		}
		#endregion
		#region Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssCharsetDeclaration element = source as LiteCssCharsetDeclaration;
			// A source of another type still has its base data copied; only the charset is
			// skipped.
			if (element == null)
				return;
			Charset = element.Charset;
		}
		#endregion
		#region LiteElement members
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssCharsetDeclaration result = new LiteCssCharsetDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			Charset = reader.ReadString();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(Charset);
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.CssCharsetDeclaration; } }
		/// <summary>
		/// Gets or sets the specified charset.
		/// </summary>
		public string Charset { get; set; }
	}
}
