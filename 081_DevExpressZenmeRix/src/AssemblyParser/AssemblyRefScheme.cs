/*
 * Parses one row of the AssemblyRef metadata table into a new object that exposes version parts,
 * flags and raw heap indexes. BaseTableScheme.ReadAllSchemes calls ReadScheme on a prototype
 * instance once per row. The indexes stay unresolved here and can be turned into values through
 * MetaData.GetStringsHeapRow and GetBlobHeapRow.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
	internal class AssemblyRefScheme : BaseTableScheme
	{
		#region Data Members

		ushort _MajorVersion;
		ushort _MinorVersion;
		ushort _BuildNumber;
		ushort _RevisionNumber;

		uint _Flags;
		uint _PublicKeyOrToken;
		uint _NameIndex;
		uint _CultureIndex;
		uint _HashValue;
		#endregion

		/// <summary>
		/// Fields are read strictly in row order, so moving any read would misalign every later
		/// column and row; a null reader yields no row.
		/// </summary>
		protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
		    if(reader == null)
		    {
		        return null;
		    }
			var scheme = new AssemblyRefScheme();
			scheme._MajorVersion = reader.ReadUInt16();
			scheme._MinorVersion = reader.ReadUInt16();
            scheme._BuildNumber = reader.ReadUInt16();
            scheme._RevisionNumber = reader.ReadUInt16();
			scheme._Flags = reader.ReadUInt32();
			// heapSize goes to the reader's heap-index methods, which decide each index's width;
			// nothing is looked up in the heaps here.
			scheme._PublicKeyOrToken = reader.ReadIndexForBlobHeap(heapSize);
			scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
			scheme._CultureIndex = reader.ReadIndexForStringHeap(heapSize);
			scheme._HashValue = reader.ReadIndexForBlobHeap(heapSize);
			return scheme;
		}


		public ushort MajorVersion
		{
		    get { return _MajorVersion; }
		}


		public ushort MinorVersion
		{
		    get { return _MinorVersion; }
		}


		public ushort BuildNumber
		{
		    get { return _BuildNumber; }
		}


		public ushort RevisionNumber
		{
		    get { return _RevisionNumber; }
		}


		public uint Flags
		{
		    get { return _Flags; }
		}


		public uint PublicKeyOrToken
		{
		    get { return _PublicKeyOrToken; }
		}


		public uint NameIndex
		{
		    get { return _NameIndex; }
		}


		public uint CultureIndex
		{
		    get { return _CultureIndex; }
		}


		public uint HashValue
		{
		    get { return _HashValue; }
		}

		internal override TableType TableType
		{
		    get{ return TableType.AssemblyRef;}
		}
	}
}
