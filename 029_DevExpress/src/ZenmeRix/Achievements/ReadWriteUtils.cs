/*
 * Converts single typed values to and from the text of XML elements. Writes format values with the
 * invariant culture; reads parse per type and fall back to a default. A helper also moves a reader
 * forward to a named element so that its value can be read.
 */
using System;
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements {
	public static class ReadWriteUtils {
		public static T ReadValue<T>(XmlReader reader, string name) {
			return ReadValue<T>(reader, name, default(T));
		}
		/// <summary>
		/// Dispatches on the type code. Each handled type tries its own parse and keeps
		/// defaultValue on failure. Unlisted codes such as Char, DateTime and the unsigned integers
		/// return defaultValue, and byte arrays are the only Object type converted.
		/// </summary>
		public static T ReadValue<T>(XmlReader reader, string name, T defaultValue) {
			Type typeValue = typeof(T);
			TypeCode value = Type.GetTypeCode(typeValue);
			object result = defaultValue;
			// ReadElementString reads the text and moves the reader past the element, so the
			// caller's next read starts after it.
			string txtValue = reader.ReadElementString(name);
			switch (value) {
				case TypeCode.Boolean: {
						bool value2;
						if (Boolean.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Byte: {
						Byte value2;
						if (Byte.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Decimal: {
						Decimal value2;
						// Decimal parsing uses the invariant culture; the integer branches do not
						// pass a culture, so they use the current one.
						if (Decimal.TryParse(txtValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Double: {
						Double value2;
						// A new NumberFormatInfo does not depend on the culture, so the dot is the
						// decimal separator. The styles also allow an exponent, so "1.5E3" reads
						// as 1500.
						if (Double.TryParse(txtValue, System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, new System.Globalization.NumberFormatInfo(), out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Int16: {
						Int16 value2;
						if (Int16.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Int32: {
						Int32 value2;
						if (Int32.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Int64: {
						Int64 value2;
						if (Int64.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Object: {
						if (typeValue == typeof(byte[])) {
							byte[] value2;
							try {
								// Text that is not valid Base64 yields an empty array, not
								// defaultValue.
								value2 = Convert.FromBase64String(txtValue);
							} catch {
								value2 = new byte[0];
							}
							result = value2;
						}
						break;
					}
				case TypeCode.SByte: {
						SByte value2;
						if (SByte.TryParse(txtValue, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.Single: {
						Single value2;
						if (Single.TryParse(txtValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value2)) {
							result = value2;
						}
						break;
					}
				case TypeCode.String: {
						result = txtValue;
						break;
					}
			}
			// The cast unboxes to T, which works because each branch stores a value of T's own
			// type.
			return (T)result;
		}
		/// <summary>
		/// Stays on the current element if it is named name, else moves forward to the next element
		/// named name at any depth, skipping everything in between. On false the reader has run to
		/// the end of the document.
		/// </summary>
		public static bool SkipToProperty(XmlTextReader reader, string name) {
			if ((reader == null) || (string.IsNullOrEmpty(name)))
				return false;
			if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == name))
				return true;
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element)
					if (reader.Name == name)
						return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false with default(T) when the element is not found. When it is found, text that
		/// does not parse still returns true, with default(T).
		/// </summary>
		public static bool SkipAndReadValue<T>(XmlTextReader reader, string name, out T value) {
			value = default(T);
			if (!SkipToProperty(reader, name))
				return false;
			value = ReadValue<T>(reader, name);
			return true;
		}
		public static void WriteValue<T>(XmlWriter writer, string name, T value) {
			Type typeValue = typeof(T);
			// Byte arrays are written as Base64. Any failure, such as a null array, is swallowed,
			// and no element is written.
			if (typeValue == typeof(byte[])) {
				try {
					writer.WriteElementString(name, Convert.ToBase64String(value as byte[]));
				} catch {
				}
				return;
			}
			string txtValue = string.Empty;
			// IFormattable values use the invariant culture, so 1.5 always writes as "1.5". A null
			// value writes an empty element.
			IFormattable formattable = value as IFormattable;
			if (formattable != null)
				txtValue = formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
			else if (value != null)
				txtValue = value.ToString();
			writer.WriteElementString(name, txtValue);
		}
	}
}
