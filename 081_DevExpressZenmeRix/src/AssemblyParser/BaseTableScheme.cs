/*
 * Defines the contract every metadata table type implements and the list that holds a table's
 * parsed rows. Each subclass instance acts as a prototype: ReadAllSchemes asks TableRowsInfo how
 * many rows its TableType has and calls the subclass's ReadScheme that many times. Each call
 * consumes one row from the shared ByteReader and returns a new instance, which goes into a
 * TableSchemeList. Tables marked IsSkipped are instead stepped over by byte count using
 * GetSkipSchemeSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace DevExpress.ZenmeRix.AssemblyParser
{
	/// <summary>
	/// Базовый класс всех таблиц.
	/// </summary>
	internal abstract class BaseTableScheme
	{
		#region Abstract methods
		/// <summary>
		/// Must consume exactly one row's bytes from reader and return a fresh instance; reading
		/// too much or too little desynchronizes every later row and table.
		/// </summary>
		protected abstract BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers);
		#endregion

		#region Abstract properties
		internal abstract TableType TableType { get; }
		#endregion

		#region Protected methods

		public virtual bool IsSkipped { get { return false; } }

		public virtual uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
			return 0;
		}

		/// <summary>
		/// Returns 0 for null rowsNumbers; otherwise rowsNumbers must hold a non-null TableInfo at
		/// this table's TableType index, or the lookup throws.
		/// </summary>
		public uint GetRowsNumber(TableRowsInfo rowsNumbers)
		{
		    if (rowsNumbers == null)
		    {
		        return 0;
		    }
		    var tableType = TableType;
		    var info = rowsNumbers[tableType];
			return rowsNumbers[tableType].RowsCount;
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Считывает все записи таблицы, начиная с текущей позиции reader.
		/// </summary>
		/// <param name="heapSize">Размер записи в таблице</param>
		/// <param name="rowsNumbers">Информация, сколько записей в какой таблице.</param>
		/// <param name="rowList">List of schemes to add</param>
		/// <param name="reader">Поток, в котором расположены данные.</param>
		internal void ReadAllSchemes(
			ByteReader reader,
			byte heapSize, 
			TableRowsInfo rowsNumbers, TableSchemeList rowList)
		{
		    if (reader == null)
		    {
		        return;
		    }
			// Zero rows leaves rowList untouched; for any other count rowList must not be null.
			var nrOfRows = GetRowsNumber(rowsNumbers);

			for(int i = 0; i < nrOfRows; ++i)
			{
				// Rows are appended in file order, so a row's position in rowList is its
				// zero-based index in the table.
				var scheme = ReadScheme(reader, heapSize, rowsNumbers);
				rowList.Add(scheme);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Возвращает true, если данная таблица - это не таблица метаданных.(
		/// </summary>
		public virtual bool IsNullSheme
		{
		    get
		    {
		        return false;
		    }
		}
		/// <summary>
		/// Возвращает размер записи таблицы.
		/// </summary>
		public virtual int Size(byte heapSize, TableRowsInfo rowsNumbers)
		{
			return 0;
		}
		#endregion
	}

    internal class TableSchemeList : ISchemeList {
        #region Propper

        private System.Collections.Generic.List<BaseTableScheme> _AllRows;
        #endregion

        public TableSchemeList()
        {
            _AllRows = new System.Collections.Generic.List<BaseTableScheme>();
        }

        #region Public methods

        public void Add(BaseTableScheme row) {
            _AllRows.Add(row);
        }
        public void AddRange(System.Collections.Generic.IEnumerable<BaseTableScheme> range)
        {
            _AllRows.AddRange(range);
        }

        /// <summary>
        /// The second argument is passed to List.GetRange as a count, not an end index;
        /// TableContainer.GetRows passes end - start + 1.
        /// </summary>
        public TableSchemeList GetRange(int start, int end)
        {
            var res = new TableSchemeList();
            var r = _AllRows.GetRange(start, end);
            res.AddRange(r);
            return res;
        }

		/// <summary>
		/// Throws InvalidCastException if the stored row is not a T.
		/// </summary>
		public T Get<T>(int index) where T : BaseTableScheme {
			return (T)_AllRows[index];
		}

		public BaseTableScheme Get(int index) {
			return _AllRows[index];
		}

		#endregion

		#region Properties
        /// <summary>
        /// Возвращает колчество схем.
        /// </summary>
		public int Count {
			get { return _AllRows.Count; }
		}
		#endregion

		#region Debugging properties
        public BaseTableScheme this[int index] { get { return _AllRows[index]; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CountScheme { get { return _AllRows.Count; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Type {
            get {
                // Reports the TableType of the first row as an int, or -1 for an empty list.
                if (_AllRows == null || _AllRows.Count == 0)
                {
                    return -1;
                }

                var row = _AllRows[0];
                return (int)row.TableType;
            }
        }
        #endregion
    }

}
