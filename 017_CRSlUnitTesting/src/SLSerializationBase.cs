/*
 * Line-based text serialization shared by the messages exchanged with the host page: each value is
 * one line, and subclasses must read fields in exactly the order they write them. Serialize() and
 * Deserialize(string) wrap the abstract stream methods with an in-memory UTF-16 stream and swallow
 * any exception.
 */
using System;
using System.IO;

namespace CR_SlUnitTesting
{
	public abstract class SLSerializationBase
	{
		/// <summary>
		/// Marker line for a null or empty string, so an empty string comes back as null.
		/// </summary>
		const string STR_Null = "null";

		protected internal abstract void Serialize(StreamWriter writer);

		protected internal abstract void Deserialize(StreamReader reader);
		
		protected string ReadString(StreamReader reader)
		{
			// Reading past the end yields an empty string, which ReadInt32 turns into 0 and
			// ReadDouble into NaN.
			if (reader == null || reader.EndOfStream)
			{
				return string.Empty;
			}
			string line = reader.ReadLine();
			if (line == STR_Null)
			{
				return null;
			}
			// Restores line breaks that WriteString replaced, which keeps multi-line text such as
			// stack traces on one line.
			return line.Replace("$NewLine$", "\r\n");
		}

		protected void WriteString(StreamWriter writer, string text)
		{
			if (writer == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(text))
			{
				writer.WriteLine(STR_Null);
				return;
			}
			writer.WriteLine(text.Replace("\r\n", "$NewLine$"));
		}

		protected int ReadInt32(StreamReader reader)
		{
			string s = ReadString(reader);

			if (string.IsNullOrEmpty(s))
			{
				return 0;
			}

			int result;
			if (!Int32.TryParse(s, out result))
				return 0;
			return result;
		}

		protected double ReadDouble(StreamReader reader)
		{
			string s = ReadString(reader);

			if (string.IsNullOrEmpty(s))
			{
				return double.NaN;
			}

			double result;
			if (!Double.TryParse(s, out result))
				return double.NaN;
			return result;
		}

		protected void WriteInt32(StreamWriter writer, int value)
		{
			WriteString(writer, value.ToString());
		}

		protected void WriteDouble(StreamWriter writer, double value)
		{
			WriteString(writer, value.ToString());
		}

		public string Serialize()
		{
			try
			{
				using (MemoryStream stream = new MemoryStream())
				{
					using (StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.Unicode))
					{
						Serialize(writer);
						writer.Flush();
						// Rewinds so the reader returns everything just written.
						stream.Seek(0, SeekOrigin.Begin);
						using (StreamReader reader = new StreamReader(stream))
						{
							return reader.ReadToEnd();
						}
					}
				}
			}
			catch { }

			// Reached only when serialization threw.
			return string.Empty;
		}

		public void Deserialize(string xml)
		{
			try
			{
				using (MemoryStream stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xml)))
				{
					using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Unicode))
					{
						Deserialize(reader);
					}
				}
			}
			catch { }
		}
	}
}
