using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS attribute selector.
	/// </summary>
	internal class LiteCssAttributeSelector : LiteCssSelector, ICssAttributeSelector {
		#region Overrides
		/// <summary>
		/// A null source leaves this element unchanged; a source of another type copies only the
		/// base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssAttributeSelector element = source as LiteCssAttributeSelector;
			if (element == null)
				return;
			Value = element.Value;
			EqualityType = element.EqualityType;
			IsStringValue = element.IsStringValue;
		}
		#endregion
		#region LiteElement Members
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssAttributeSelector result = new LiteCssAttributeSelector();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Fields are read in the order WriteData writes them, so both methods must change
		/// together.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			Value = reader.ReadString();
			// The comparison operator is stored as one byte, so its enum values must fit in 0 to
			// 255.
			EqualityType = (AttributeSelectorEqualityType)reader.ReadByte();
			IsStringValue = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// BinaryWriter.Write(string) throws on null, so Value must be set before saving.
			writer.Write(Value);
			writer.Write((byte)EqualityType);
			writer.Write(IsStringValue);
		}
		#endregion
		#region LiteElement Overrides
		public override LanguageElementType ElementType { get { return LanguageElementType.CssAttributeSelector; } }
		#endregion
		/// <summary>
		/// Gets or sets the value of the selected attribute
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// Gets or sets attribute comparison operator.
		/// </summary>
		public AttributeSelectorEqualityType EqualityType { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the Value is a string.
		/// </summary>
		public bool IsStringValue { get; set; }
	}
}
