/*
 * Maps the table stream's row counts onto table types and then reads all tables in one pass.
 * CalculateRows spreads the compact row-count array over table types using the valid-table flags.
 * ReadTables walks the fixed list of prototype schemes in order, passing over IsNullSheme tables,
 * stepping over IsSkipped tables by byte count, and reading the rest into TableSchemeList objects
 * stored at each table's TableType index. TableContainer then serves rows by table type and index,
 * with null entries for tables that were not read.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.AssemblyParser {

    internal class TableInfo
    {
        #region Private

        private uint _RowsCount;
        private uint _Size;
        #endregion

        #region Public methods

        public TableInfo(uint rowsCount)
        {
            _RowsCount = rowsCount;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Возвращает количество записей в таблице
        /// </summary>
        public uint RowsCount
        {
            get
            {
                return _RowsCount;
            }
        }
        /// <summary>
        /// Размер записи в таблице.
        /// </summary>
        public uint Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }
        #endregion

    }

    /// <summary>
    /// Per-table info indexed by the int value of TableType; CalculateRows fills the entry of every
    /// table type it knows.
    /// </summary>
    internal class TableRowsInfo
    {
        #region Private

        private TableInfo[] _Info;

        #endregion

        #region Public methods

        public TableRowsInfo(TableInfo[] info)
        {
            _Info = info;
        }
        public TableInfo Get(TableType type)
        {
            return this[(int)type];
        }
        #endregion

        #region Properties

        public TableInfo this[TableType type]
        {
            get
            {
                return this[(int)type];
            }
        }

        public TableInfo this[int id]
        {
            get
            {
                return _Info[id];
            }
        }

        public int Count
        {
            get
            {
                return _Info.Length;
            }
        }
        #endregion
    }

	/// <summary>
	/// Parsed rows of every table, indexed by the int value of TableType; slots of skipped or null
	/// tables hold null.
	/// </summary>
	internal class TableContainer {
		#region DataMembers

		readonly TableSchemeList[] _AllTables;
		#endregion

		#region Constructor

		public TableContainer(
			TableSchemeList[] allTables)
				{
			_AllTables = allTables;
		}

		#endregion

		#region Protcted methods
		internal int GetNumberOfRows(TableType type) {
			var table = GetTable(type);
			if (table == null) {
				return 0;
			}
			return table.Count;
		}

		internal BaseTableScheme GetRow(TableType type, int id) {
			var table = GetTable(type);
			if (table == null) {
				return null;
			}

			// Only the upper bound is checked, so id must be non-negative.
			if (id >= table.Count) {
				return null;
			}

			return table[id];
		}

		internal BaseTableScheme GetRow(int type, int id) {
			// Unlike the TableType overload, type must refer to a table that was read, since a
			// null entry is not checked.
			var table = _AllTables[type];

			if (id >= table.Count) {
				return null;
			}

			return table[id];
		}

		/// <summary>
		/// No range checks at all: an invalid type or id throws, and a table that was not read
		/// throws NullReferenceException.
		/// </summary>
		internal BaseTableScheme GetRowFast(int type, int id) {
			var table = _AllTables[type];
			return table[id];
		}

		internal TableSchemeList GetRows(TableType type, int start, int end) {
			var table = GetTable(type);
			if (table == null) {
				return null;
			}

			TableSchemeList list = table;
			// A start outside the table gives null rather than an empty list.
			if (start < 0 || start >= list.Count) {
				return null;
			}

			// An end that is negative, before start or past the last row is clamped to the last
			// row: with 10 rows, start 3 and end 20 yield rows 3 through 9.
			if (end < 0 || end < start || end >= list.Count) {
				end = list.Count - 1;
			}

			// Converts the inclusive range to the count that TableSchemeList.GetRange expects.
			return list.GetRange(start, (end - start) + 1);
		}

		internal TableSchemeList GetTable(TableType type) {
			return _AllTables[(int)type];
		}
		#endregion

		#region Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal System.Collections.Generic.List<ISchemeList> AllSchemes {
			get {
				if (_AllTables == null) {
					return null;    // В некоторых случяях может быть null
				}

				var vList = new System.Collections.Generic.List<ISchemeList>();
				foreach (var t in _AllTables) {
                    if (t != null)
					    vList.Add(t);
				}

				return vList;
			}
		}
		#endregion

	}


	internal static class TablesReader {
		#region Private static data

		private static TableType[] _TableTypes;
		
		static BaseTableScheme[] _AllTables;
 
		#endregion

		#region Static ctor

		/// <summary>
		/// _AllTables must be built first, because GetTablesTypes reads it through AllTables.
		/// </summary>
		static TablesReader() {
            _AllTables = GetAllTables();
            _TableTypes = GetTablesTypes();
		}

        /// <summary>
        /// The 45 prototypes in this order set the order in which tables are read from the stream
        /// and in which CalculateRows consumes the valid flags, so entries must not be moved or
        /// dropped.
        /// </summary>
        static BaseTableScheme[] GetAllTables() {
            return new BaseTableScheme[] { 
                new ModuleScheme(),
                new TypeRefScheme(),
                new TypeDefScheme(),
                new FieldPtrScheme(),
                new FieldScheme(),
                new MethodPtrScheme(),
                new MethodDefScheme(),
                new ParamPtrScheme(),
                new ParamScheme(),
                new InterfaceImplScheme(),
                new MemberRefScheme(),
                new ConstantScheme(),
                new CustomAttributeScheme(),
                new FieldMarshalScheme(),
                new DeclSecurityScheme(),
                new ClassLayoutScheme(),
                new FieldLayoutScheme(),
                new StandAloneSigScheme(),
                new EventMapScheme(),
                new EventPtrScheme(),
                new EventScheme(),
				new PropertyMapScheme(),
				new PropertyPtrScheme(),
				new PropertyScheme(),
				new MethodSemanticsScheme(),
				new MethodImplScheme(),
				new ModuleRefScheme(),
				new TypeSpecScheme(),
				new ImplMapScheme(),
				new FieldRVAScheme(),
				new ENCLogScheme(),
				new ENCMapScheme(),
				new AssemblyScheme(),
				new AssemblyProcessorScheme(),
				new AssemblyOSScheme(),
				new AssemblyRefScheme(),
				new AssemblyRefProcessorScheme(),
				new AssemblyRefOSScheme(),
				new FileScheme(),
				new ExportedTypeScheme(),
				new ManifestResourceScheme(),
				new NestedClassScheme(),
				new GenericParamScheme(),
				new MethodSpecScheme(),
				new GenericParamConstraintScheme(),
            };
        }

        static TableType[] GetTablesTypes() {
            var allTables = AllTables;
            if (allTables == null) {
                return null;
            }

            int count = allTables.Length;
            if (count <= 0) {
                return null;
            }

            TableType[] result = new TableType[count];

            for (int i = 0; i < count; ++i)
            {
                BaseTableScheme scheme = allTables[i];
                if (scheme != null) {
                    result[i] = scheme.TableType;
                }
            }

            return result;
        }
		#endregion

		#region Private static methods

        /// <summary>
        /// Returns false for tables that are read normally; for skipped ones it advances the reader
        /// by row count times per-row width and returns true.
        /// </summary>
        static bool SkipScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers, BaseTableScheme table) {
            if (!table.IsSkipped) {
                return false;
            }

            uint nrOfRows = table.GetRowsNumber(rowsNumbers);
            uint skipSchemeSize = table.GetSkipSchemeSize(reader, heapSize, rowsNumbers);
            // Multiplied in ulong so large counts cannot wrap: 1000 rows of 16 bytes skip 16000
            // bytes, while a product above int.MaxValue is rejected.
            ulong skipCount = (ulong)nrOfRows * skipSchemeSize;
            if (skipCount > int.MaxValue) {
                throw new System.ArgumentException("Invalid metadata table row count.", "rowsNumbers");
            }

			if (skipCount > 0) {
				reader.Skip((int)skipCount);
			}
            return true;
        }
		#endregion

		#region Internal methods

		internal static TableContainer ReadTables(
			ByteReader reader,
			byte heapSize,
			TableRowsInfo rowsNumbers) {
			if (reader == null) {
				return null;
			}

			// The result has one slot per prototype and is indexed by TableType, so TableType
			// values must stay below that count.
			int vListCount = _AllTables.Length;

			var allTables = new TableSchemeList[vListCount];

            foreach (BaseTableScheme scheme in _AllTables)
            {
                // Null tables consume no bytes and leave their slot null.
                if (scheme.IsNullSheme){
                    continue;
                }
                // Skipped tables also leave their slot null, so TableContainer reports them as
                // empty.
                if (SkipScheme(reader, heapSize, rowsNumbers, scheme)){
                    continue;
                }

    			var sublList = new TableSchemeList();
                // Reads this table's rows from the current position, leaving the reader at the
                // next table.
                scheme.ReadAllSchemes(reader, heapSize, rowsNumbers, sublList);
				var vType = (int)scheme.TableType;
				allTables[vType] = sublList;
			}

			return new TableContainer(allTables);
		}

		/// <summary>
		/// rows holds counts only for valid tables, in table order, so j advances only when a table
		/// is valid; rows must not be null.
		/// </summary>
		internal static TableRowsInfo CalculateRows(bool[] validVector, uint[] rows) {
			if (validVector == null) {
				return null;
			}

			var @enum = TableTypes;
			int countTypes = @enum.Length;
            var info = new TableInfo[countTypes];
			int j = 0;
			int rowsCount = rows.Length;

			// Example: valid flags true, false, true with rows 7, 5 give counts 7, 0 and 5. Once
			// rows runs out, later valid tables get 0; validVector needs at least as many entries
			// as there are table types.
			for (int i = 0; i < countTypes; ++i) {
				bool valid = validVector[i];
				uint count = 0;
				if (valid && (j < rowsCount)) {
					count = rows[j];
					j++;
				}

				var type = @enum[i];
                // Stored at the TableType value of the i-th prototype, not at i.
                info[(int)type] = new TableInfo(count);
			}

		    return new TableRowsInfo(info);
		}
		#endregion

		#region Internal properties

		internal static BaseTableScheme[] AllTables
		{
		    get { return _AllTables; }
		}

		internal static TableType[] TableTypes
		{
		    get { return _TableTypes; }
		}
		#endregion
	}
}
