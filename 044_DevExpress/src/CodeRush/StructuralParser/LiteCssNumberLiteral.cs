/*
 * Stores a CSS number term whose value is a decimal, a string or null. It is serialized after the
 * base data as a one-byte type tag followed by the payload. WriteData picks the tag from the
 * runtime type of Value, and ReadData switches on that same tag to restore it.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents an integer number or a string without a measure unit.
	/// </summary>
	internal class LiteCssNumberLiteral : LiteCssTerm, ICssNumberLiteral {
		#region Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCssNumberLiteral element = source as LiteCssNumberLiteral;
			if (element == null)
				return;
			Value = element.Value;
		}
		#endregion
		#region LiteElement Members
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			switch ((ValueType)reader.ReadByte()) {
				case ValueType.Decimal:
					Value = reader.ReadDecimal();
					break;
				case ValueType.String:
					Value = reader.ReadString();
					break;
				case ValueType.None:
					Value = null;
					break;
			}
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Any value that is neither a string nor a decimal, such as an int 5, gets the None
			// tag and no payload, so it reads back as null.
			ValueType valueType = ValueType.None;
			if (Value != null) {
				if (Value is string)
					valueType = ValueType.String;
				else
					if (Value is decimal)
					valueType = ValueType.Decimal;
			}
			writer.Write((byte)valueType);
			switch (valueType) {
				case ValueType.Decimal:
					writer.Write((decimal)Value);
					break;
				case ValueType.String:
					writer.Write((string)Value);
					break;
			}
		}
		#endregion
		#region LiteElement Overrides
		public override LanguageElementType ElementType { get { return LanguageElementType.CssNumberLiteral; } }
		#endregion
		/// <summary>
		/// Gets or sets the number value.
		/// </summary>
		public object Value { get; set; }
		/// <summary>
		/// These byte values are written into the stored data, so changing them breaks reading of
		/// earlier output.
		/// </summary>
		private enum ValueType : byte {
			None = 0,
			String = 1,
			Decimal = 2
		}
	}
}
