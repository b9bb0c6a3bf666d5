using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS number with the measure unit. Example: 5px, 10deg.
	/// </summary>
	internal abstract class LiteCssMeasuredNumber : LiteCssNumberLiteral, ICssMeasuredNumber {
		#region Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssMeasuredNumber element = source as LiteCssMeasuredNumber;
			if (element == null)
				return;
			Unit = element.Unit;
		}
		#endregion
		#region LiteElement Members
		/// <summary>
		/// The unit byte follows the number data, matching the order in WriteData.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			Unit = (CssMeasureUnit)reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The unit is stored as one byte, so CssMeasureUnit values must stay within 0 to 255.
			writer.Write((byte)Unit);
		}
		#endregion
		/// <summary>
		/// Gets or sets a measure unit.
		/// </summary>
		public CssMeasureUnit Unit { get; set; }
	}
}
