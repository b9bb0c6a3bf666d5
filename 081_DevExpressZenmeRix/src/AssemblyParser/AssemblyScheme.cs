/*
 * Parses one row of the Assembly metadata table into a new object holding the hash algorithm id,
 * version parts, flags and raw heap indexes for the public key, name and culture. ReadAllSchemes
 * calls ReadScheme on a prototype instance once per row. The indexes can be resolved with
 * MetaData.GetBlobHeapRow and GetStringsHeapRow.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
	internal class AssemblyScheme : BaseTableScheme
	{
		#region Data Members

		uint _HashAlgId;
		ushort _MajorVersion;
		ushort _MinorVersion;
		ushort _BuildNumber;
		ushort _RevisionNumber;

		uint _Flags;
		uint _PublicKey;
		uint _NameIndex;
		uint _CultureIndex;
		#endregion

		/// <summary>
		/// A null reader yields a null row rather than an exception.
		/// </summary>
		protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
            if (reader == null) {
                return null;
            }
            var scheme = new AssemblyScheme();

            // Columns are read in file order starting with the 32-bit HashAlgId; moving any read
            // shifts every following column and row.
            scheme._HashAlgId = reader.ReadUInt32();
			scheme._MajorVersion = reader.ReadUInt16();
			scheme._MinorVersion = reader.ReadUInt16();
			scheme._BuildNumber = reader.ReadUInt16();
			scheme._RevisionNumber = reader.ReadUInt16();
			scheme._Flags = reader.ReadUInt32();
			scheme._PublicKey = reader.ReadIndexForBlobHeap(heapSize);
			scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
			scheme._CultureIndex = reader.ReadIndexForStringHeap(heapSize);
			return scheme;
		}


		public ushort BuildNumber
		{
		    get { return _BuildNumber; }
		}


		public uint CultureIndex
		{
		    get { return _CultureIndex; }
		}


		public uint Flags
		{
		    get { return _Flags; }
		}


		public uint HashAlgId
		{
		    get { return _HashAlgId; }
		}


		public ushort MajorVersion
		{
		    get { return _MajorVersion; }
		}


		public ushort MinorVersion
		{
		    get { return _MinorVersion; }
		}


		public uint NameIndex
		{
		    get { return _NameIndex; }
		}


		public uint PublicKey
		{
		    get { return _PublicKey; }
		}


		public ushort RevisionNumber
		{
		    get { return _RevisionNumber; }
		}

		internal override TableType TableType
		{
		    get{ return TableType.Assembly;}
		}
	}
}
