/*
 * Reads a metadata signature blob from a byte array using a forward-only cursor. It decodes
 * compressed unsigned integers, sign-rotated signed integers, type tokens and length-prefixed
 * strings. Each Read method decodes at the cursor and then advances by the encoded width, while
 * the matching Peek method decodes the same value without moving. The private decoders report the
 * width through DataSize, whose values 1, 2 and 4 double as byte counts for IncrementPosition.
 * Malformed or truncated encodings surface as InvalidOperationException.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using System;
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal class BlobReader
	{
		private byte[] m_Data;
		private int m_Length;
		private int m_Position;
		/// <summary>
		/// Maps the low two bits of a compressed token to its table type: 0 is mdtTypeDef, 1
		/// mdtTypeRef, 2 mdtTypeSpec and 3 mdtBaseType, as named in MetaDataToken.
		/// </summary>
		private static uint[] g_tkCorEncodeToken = new uint[]
		{
			33554432U,
			16777216U,
			452984832U,
			1912602624U
		};
		/// <summary>
		/// The lead byte's top bits pick the width. 0xxxxxxx is one byte with 7 value bits,
		/// 10xxxxxx is two bytes with 14 bits, and 110xxxxx is four bytes with 29 bits, read
		/// big-endian. For example, 0x83 0x01 gives 0x0301 = 769. Any other lead byte, or too few
		/// bytes left, yields BadData with data 0. The cursor is never moved here.
		/// </summary>
		private BlobReader.DataSize UncompressData(out uint data)
		{
			data = 0U;
			int remainingLength = this.RemainingLength;
			if (remainingLength <= 0)
			{
				return BlobReader.DataSize.BadData;
			}
			byte b = this.m_Data[this.m_Position];
			if ((b & 128) == 0)
			{
				if (remainingLength < 1)
				{
					return BlobReader.DataSize.BadData;
				}
				data = (uint)b;
				return BlobReader.DataSize.Byte;
			}
			else if ((b & 192) == 128)
			{
				if (remainingLength < 2)
				{
					return BlobReader.DataSize.BadData;
				}
				data = (uint)((uint)(b & 63) << 8 | (uint)this.m_Data[this.m_Position + 1]);
				return BlobReader.DataSize.Word;
			}
			else
			{
				if ((b & 224) != 192)
				{
					return BlobReader.DataSize.BadData;
				}
				if (remainingLength < 4)
				{
					return BlobReader.DataSize.BadData;
				}
				data = (uint)((uint)(b & 31) << 24 | (uint)this.m_Data[this.m_Position + 1] << 16 | (uint)this.m_Data[this.m_Position + 2] << 8 | (uint)this.m_Data[this.m_Position + 3]);
				return BlobReader.DataSize.DWord;
			}
		}
		private BlobReader.DataSize UncompressSignedData(out int value)
		{
			value = 0;
			uint num;
			BlobReader.DataSize result = this.UncompressData(out num);
			if (result != BlobReader.DataSize.BadData)
			{
				// The low bit is the sign and the remaining bits are the value. A set sign bit
				// fills every bit above the decoded width with ones. For example, byte 0x7B has
				// sign 1, shifts to 0x3D, and OR 0xFFFFFFC0 gives 0xFFFFFFFD = -3.
				uint num2 = num & 1U;
				num >>= 1;
				if (num2 > 0U)
				{
					// After the shift the value widths are 6, 13 and 28 bits, so the three masks
					// set all bits from bit 6, 13 or 28 upward.
					switch (result)
					{
					case BlobReader.DataSize.Byte:
						num |= 4294967232U;
						break;
					case BlobReader.DataSize.Word:
						num |= 4294959104U;
						break;
					case BlobReader.DataSize.DWord:
						num |= 4026531840U;
						break;
					}
				}
				value = (int)num;
			}
			return result;
		}
		private BlobReader.DataSize UncompressToken(out uint token)
		{
			token = 0U;
			uint num;
			BlobReader.DataSize result = this.UncompressData(out num);
			if (result != BlobReader.DataSize.BadData)
			{
				// For example, encoded 0x49 has tag 1, which selects mdtTypeRef, and 0x49 >> 2 =
				// 18, giving token 0x01000012.
				uint ridType = BlobReader.g_tkCorEncodeToken[(int)(num & 3U)];
				token = MetaDataToken.TokenFromRid(num >> 2, ridType);
			}
			return result;
		}
		/// <summary>
		/// Called only after BadData has been excluded, so the cast yields 1, 2 or 4.
		/// </summary>
		private void IncrementPosition(BlobReader.DataSize value)
		{
			this.IncrementPosition((int)value);
		}
		public void IncrementPosition(int value)
		{
			// Zero is rejected as well, so this cannot serve as a no-op advance.
			if (value <= 0)
			{
				throw new ArgumentOutOfRangeException("value", value, "Argument is out of range.");
			}
			if (value > this.RemainingLength)
			{
				throw new ArgumentException("Cannot incremenet position past end of data.", "value");
			}
			this.m_Position += value;
		}
		/// <summary>
		/// Decodes without advancing, so a following ReadValue returns the same value and moves
		/// past it.
		/// </summary>
		public uint PeekValue()
		{
			uint result;
			if (this.UncompressData(out result) == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			return result;
		}
		public int PeekSignedData()
		{
			int result;
			if (this.UncompressSignedData(out result) == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			return result;
		}
		public uint PeekToken()
		{
			uint result;
			if (this.UncompressToken(out result) == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			return result;
		}
		public uint ReadValue()
		{
			uint data;
			BlobReader.DataSize dataSize = this.UncompressData(out data);
			if (dataSize == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			this.IncrementPosition(dataSize);
			return data;
		}
		public int ReadSignedData()
		{
			int result;
			BlobReader.DataSize dataSize = this.UncompressSignedData(out result);
			if (dataSize == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			this.IncrementPosition(dataSize);
			return result;
		}
		public uint ReadToken()
		{
			uint data;
			BlobReader.DataSize dataSize = this.UncompressToken(out data);
			if (dataSize == BlobReader.DataSize.BadData)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			this.IncrementPosition(dataSize);
			return data;
		}
		/// <summary>
		/// A single 0xFF byte returns null and a length of 0 returns an empty string. Each byte
		/// becomes one char directly, with no UTF-8 decoding.
		/// </summary>
		public string ReadPackedString()
		{
			// The 0xFF marker is tested before ReadValue because UncompressData would reject that
			// lead byte as BadData.
			if (this.RemainingLength > 0 && this.Current == 255)
			{
				this.IncrementPosition(1);
				return null;
			}
			// The length prefix is consumed before the bounds check, so an oversized length throws
			// with the cursor already past the prefix.
			uint num = this.ReadValue();
			if (num == 0U)
			{
				return string.Empty;
			}
			if ((long)num > (long)this.RemainingLength)
			{
				throw new InvalidOperationException("Signature contains invalid data.");
			}
			char[] array = new char[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = (char)this.m_Data[this.m_Position + i];
			}
			this.IncrementPosition((int)num);
			return new string(array);
		}
		public BlobReader(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			this.m_Data = data;
			// Length is fixed here, and RemainingLength is Length minus the cursor, which
			// IncrementPosition keeps between 0 and Length.
			this.m_Length = data.Length;
			this.m_Position = 0;
		}
		public int Length
		{
			get
			{
				return this.m_Length;
			}
		}
		public int RemainingLength
		{
			get
			{
				return this.m_Length - this.m_Position;
			}
		}
		/// <summary>
		/// When RemainingLength is 0 the index equals the array length and the read throws
		/// IndexOutOfRangeException, which is why ReadPackedString checks RemainingLength first.
		/// </summary>
		public byte Current
		{
			get
			{
				return this.m_Data[this.m_Position];
			}
		}
		private enum DataSize
		{
			BadData = -1,
			Byte = 1,
			Word = 2,
			DWord = 4
		}
	}
}
