/*
 * Parses the metadata root of a managed PE image and gives access to its heaps and tables.
 * FromImageStream and FromBytes build a PEImage, locate the CLI header's metadata directory, read
 * that range and pass it to the constructor. The constructor checks the signature, reads the
 * version string and stream headers, then builds the string, blob, GUID and user-string heaps and
 * finally the table stream. Stream offsets are relative to the start of that range. After CleanUp
 * the heap-row lookups return null or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using System.Text;
using System.ComponentModel;
using System.Collections;
using DevExpress.ZenmeRix.Common;


namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// Reads user strings from the #US stream; the reader stays null when the image has no such
	/// stream, and every lookup then returns null.
	/// </summary>
	internal class USHeap {
		private ByteReader m_Reader;

		internal USHeap(MetaData metaData) {
			if (metaData == null) {
				throw new ArgumentNullException("metaData");
			}

			m_Reader = metaData.GetByteReaderForStream("#US");
		}

		public void CleanUp() {
			m_Reader = null;
		}
		internal string GetUserString(int offset) {
			if (m_Reader == null) { return null; }
			byte[] res = m_Reader.ReadBlob(offset);
			if (res == null) { return null; }
			// The blob's last byte is dropped before UTF-16 decoding; an empty blob gives a count
			// of -1, which Encoding.GetString rejects with an exception.
			return Encoding.Unicode.GetString(res, 0, res.Length - 1);
		}
	}


    internal class MetaData {
        #region Fields

        private IList<byte> m_Data;
        private string m_Version;
        private ReadOnlyCollection<StreamHeader> m_StreamHeaders;

        private TableStream m_TableStream;
        private StringsHeap m_StringHeap;
        private BlobHeap m_BlobHeap;
        private GuidHeap m_GuidHeap;
		private USHeap m_USHeap;
        
        private PEImage _PEImage;


        #endregion

        public MetaData(IList<byte> data, PEImage peImage) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            if (peImage == null) {
                throw new ArgumentNullException("peImage");
            }

            this.m_Data = data;
            _PEImage = peImage;

            // Positions used below are relative to the start of data, the metadata range, not the
            // file.
            var reader = new ByteReader(data, peImage);

            var signature = reader.ReadUInt32();

            if (signature != 0x424A5342) {
                throw new ArgumentException("Invalid metadata signature.", "reader");
            }

            // The version length sits at offset 12, and the version bytes begin right after it at
            // 16.
            reader.Position = 12;

            var versionLength = reader.ReadInt32();
            // Bounds the length by the bytes left after the fixed 16-byte prefix, so a corrupt
            // length fails here rather than in Read.
            if (versionLength < 0 || versionLength > data.Count - 16) {
                throw new ArgumentException("Invalid metadata version length.", "data");
            }
            var versionBytes = reader.Read(versionLength);

            // Read may return a list that is not an array; in that case the bytes are copied into
            // one for Bytes.ToString.
            byte[] buffer = versionBytes as byte[];
            if (buffer == null) {
                buffer = ArrayEx.Copy<byte>(versionBytes, 0, versionLength);
            }

            this.m_Version = Bytes.ToString(buffer);

            // Skips two bytes past the version string to reach the stream count: for a 12-byte
            // version the count is read at 16 + 12 + 2 = 30.
            var position = 16 + versionLength + 2;
            reader.Position = position;

            var numberOfStreams = reader.ReadInt16();
            if (numberOfStreams < 0) {
                throw new ArgumentException("Invalid number of metadata streams.", "data");
            }
            var streamHeaders = new StreamHeader[numberOfStreams];
            // Each StreamHeader consumes its bytes from the shared reader, so headers must be read
            // one after another in file order.
            for (int i = 0; i < numberOfStreams; i++) {
                streamHeaders[i] = new StreamHeader(this, reader);
            }
            this.m_StreamHeaders = new ReadOnlyCollection<StreamHeader>(streamHeaders);

            // Heaps are built only after m_StreamHeaders is set, because USHeap finds its stream
            // by name through GetByteReaderForStream, which searches that collection.
            m_StringHeap = new StringsHeap(this);
            m_BlobHeap = new BlobHeap(this);
            m_GuidHeap = new GuidHeap(this);
            m_USHeap = new USHeap(this);

            m_TableStream = new TableStream(this);
        }

        #region Private methods

        /// <summary>
        /// Exact, case-sensitive name match; the first header with that name wins and null means
        /// not found.
        /// </summary>
        private StreamHeader StreamHeaderByName(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            foreach (var streamHeader in m_StreamHeaders) {
                if (streamHeader.Name == name) {
                    return streamHeader;
                }
            }

            return null;
        }

        #endregion

        public ByteReader GetByteReaderForStream(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            var offset = StreamHeaderByName(name);

            if (offset == null) {
                return null;
            }

            // The new reader covers only the stream's offset and size within m_Data and shares the
            // PE image.
            return new ByteReader(this.m_Data, offset.Offset, offset.Size, _PEImage);
        }

        #region Properties

        public ReadOnlyCollection<StreamHeader> StreamHeaders {
            get { return m_StreamHeaders; }
        }

        internal TableStream TableStream {
            get {
                return m_TableStream;
            }
        }

        public string Version {
            get { return this.m_Version; }
        }
        
        #endregion

        #region Public static methods


        public static MetaData FromImageStream(Stream stream) {
            var peImage = new PEImage(ByteReader.FromStream(stream));
			return GetMetaData(peImage);
        }

        public static MetaData FromBytes(IList<byte> data) {
            var reader = new ByteReader(data);
            var peImage = new PEImage(reader);
			return GetMetaData(peImage);
		}


		private static MetaData GetMetaData(PEImage peImage) {
            if (peImage == null) {
                return null;
            }

            // Only the data directory at index 14 is checked, the one the exception text calls the
            // CLI header.
            if (peImage.OptionalHeader.DataDirectories[14].VirtualAddress == 0) {
                throw new ArgumentException("Image does not contain a CLI header.", "peImage");
            }

            var cliHeader = new CLIHeader(peImage);

            if (cliHeader.MetaData.VirtualAddress == 0) {
                throw new ArgumentException("Image does not contain any metadata.", "peImage");
            }

            // The metadata directory holds an RVA; ResolveRVA turns it into a file offset before
            // the range is read.
            peImage.Reader.Position = peImage.ResolveRVA(cliHeader.MetaData.VirtualAddress);

            return new MetaData(peImage.Reader.Read(cliHeader.MetaData.Size), peImage);
        }

        #endregion
        

        public PEImage PEImage {
            get { return _PEImage; }
        }


        public string GetStringsHeapRow(uint offset) {
            if (m_StringHeap == null) {
                return null;
            }
            return m_StringHeap.GetString((int)offset);
        }
		public string GetUSHeapRow(uint offset) {
			if (m_USHeap == null) {
				return null;
			}
			return m_USHeap.GetUserString((int)offset);
		}
		public Byte[] GetBlobHeapRow(uint offset) {
            if (m_BlobHeap == null) {
                return null;
            }
            return m_BlobHeap.GetBlob((int)offset);
        }

        public Guid GetGuidHeapRow(uint offset) {
            if (m_GuidHeap == null) {
                return Guid.Empty;
            }
            // offset is a 1-based GUID index turned into a byte offset: 1 maps to 0 and 3 to 32,
            // while 0 wraps to uint.MaxValue, which casts to -1 and gives -16.
            return m_GuidHeap.GetGuid((int)(offset - 1) * 16);
        }

        public uint[] Rows {
            get {
                if (m_TableStream == null) {
                    return null;
                }

                uint[] vRows = m_TableStream.Rows;
                return vRows;
            }
        }

        #region Clean-up

        /// <summary>
        /// Assumes the heaps and table stream still exist, so a second call throws
        /// NullReferenceException.
        /// </summary>
        public void CleanUp() {
            m_Data = null;
            m_Version = null;
            m_StreamHeaders = null;
            m_TableStream.CleanUp();
            m_TableStream = null;
            m_StringHeap.CleanUp();
            m_StringHeap = null;
            m_BlobHeap.CleanUp();
            m_BlobHeap = null;
            m_GuidHeap.CleanUp();
            m_GuidHeap = null;
            m_USHeap.CleanUp();
            m_USHeap = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ISchemeList> AllSchemes {
            get {
                if (m_TableStream == null) {
                    return null;
                }

                return m_TableStream.AllSchemes;
            }
        }

        #endregion
    }

}
