/*
 * Maintains an in-memory index from a type name's hash code to descriptors (table name and key) of
 * QualifiedNamesRecord entries across cached tables. BuildRecordIndex adds a descriptor for each
 * record that passes ValidateRecord, after cutting off any backquote suffix from the name.
 * InvalidateRecordIndex blanks a single descriptor in place, while InvalidateIndexPart rebuilds
 * the map without one table's entries. GetIndexedRecords takes the owner's lock and then the
 * index's lock, opens a read on each table involved, resolves the descriptors to records and ends
 * the reads in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Collections;

using CR_ImportNamespace.Caching;


namespace CR_ImportNamespace.CustomImplementation
{
	public class TypeNameIndex : CachedIndexBase
	{
		#region Nested

		/// <summary>
		/// Identifies a record by table name and key; Empty (null name, key -1) marks a removed
		/// slot in an index array.
		/// </summary>
		internal struct RecordDescriptor
		{
			public static RecordDescriptor Empty = new RecordDescriptor() { TableName = null, RecordKey = -1 };

			public string TableName;
			public long RecordKey;

			/// <summary>
			/// A slot counts as empty when either part is missing, and GetIndexedRecords skips such
			/// slots.
			/// </summary>
			public bool IsEmpty { get { return TableName == null || RecordKey < 0; } }

			public static RecordDescriptor Create(ICachedRecord record)
			{
				// Records with no table or with a negative key are stored as Empty descriptors.
				if (record == null || record.Table == null || record.Key < 0)
					return Empty;
				return new RecordDescriptor() { TableName = record.Table.Name, RecordKey = record.Key };
			}

			public override string ToString()
			{
				return string.Format("{0} {1}", RecordKey, TableName);
			}
		}

		#endregion

		/// <summary>
		/// Must be set before indexing, because BuildRecordIndex calls it for every
		/// QualifiedNamesRecord without a null check.
		/// </summary>
		public Predicate<QualifiedNamesRecord> ValidateRecord;

		/// <summary>
		/// Keys are the hash codes of names and values are RecordDescriptor arrays.
		/// </summary>
		private Hashtable _IndexByName = DictionaryFactory.CreateAdaptiveHash();
		internal Hashtable IndexByName
		{
			get { return _IndexByName; }
			set { _IndexByName = value; }
		}

		public TypeNameIndex(ICachingService owner, string indexName, params string[] tableNames)
			: base(owner, indexName, tableNames) { }

		/// <summary>
		/// Keeps descriptors from other tables and drops those from tableName, as well as any with
		/// no table name, Empty slots included.
		/// </summary>
		private IEnumerable<RecordDescriptor> FilterInvalidated(string tableName, IEnumerable<RecordDescriptor> records)
		{
			foreach (var desc in records)
				if (desc.TableName != null && desc.TableName != tableName)
					yield return desc;
		}
		private string GetValidName(QualifiedNamesRecord nameRecord)
		{
			string name = nameRecord.Name;
			// Removes the generic arity suffix, so "List`1" becomes "List" and lookups use the
			// bare name.
			int idx = name.IndexOf('`');
			return idx < 0 ? name : name.Substring(0, idx);
		}
		/// <summary>
		/// Used when the record has no table: blanks the first slot with this key, whatever its
		/// table.
		/// </summary>
		private void RemoveRecord(RecordDescriptor[] list, long key)
		{
			for (int i = 0; i < list.Length; i++)
				if (list[i].RecordKey == key)
				{
					list[i] = RecordDescriptor.Empty;
					return;
				}
		}
		private void RemoveRecord(RecordDescriptor[] list, ICachedRecord record)
		{
			if (record.Table == null)
			{
				RemoveRecord(list, record.Key);
				return;
			}
			string tableName = record.Table.Name;
			// Both the key and the table must match; only the first match is blanked and the array
			// keeps its length.
			for (int i = 0; i < list.Length; i++)
				if (list[i].RecordKey == record.Key && list[i].TableName == tableName)
				{
					list[i] = RecordDescriptor.Empty;
					return;
				}
		}
		/// <summary>
		/// Collects distinct table names so each table gets one BeginRead; the returned set drives
		/// the matching EndRead calls.
		/// </summary>
		private HashSet<string> BeginReadTables(RecordDescriptor[] list)
		{
			HashSet<string> tableNames = new HashSet<string>();
			foreach (var desc in list)
				if (desc.TableName != null)
					tableNames.Add(desc.TableName);

			foreach (string tableName in tableNames)
			{
				ICachedTable table = RequestTable(tableName);
				if (table != null)
					table.BeginRead();
			}
			return tableNames;
		}
		private void EndReadTables(HashSet<string> tables)
		{
			foreach (string tableName in tables)
			{
				ICachedTable table = RequestTable(tableName);
				if (table != null)
					table.EndRead();
			}
		}

		protected override void InvalidateIndexPart(string tableName)
		{
			// A new map is built and swapped in under the lock, and arrays left empty are dropped
			// rather than kept.
			Hashtable newIndex = DictionaryFactory.CreateAdaptiveHash();
			lock (SyncObject)
			{
				foreach (DictionaryEntry pair in _IndexByName)
				{
					var list = new List<RecordDescriptor>(FilterInvalidated(tableName, (IEnumerable<RecordDescriptor>)pair.Value));
					if (list.Count > 0)
						newIndex[pair.Key] = list.ToArray();
				}
				_IndexByName = newIndex;
			}
			// Forces an optimized generation-2 collection once the old map has been released.
			GC.Collect(2, GCCollectionMode.Optimized);
		}

		protected override void BuildRecordIndex(ICachedTable sender, IRecord record)
		{
			QualifiedNamesRecord nameRecord = record as QualifiedNamesRecord;
			if (nameRecord == null)
				return;
			if (!ValidateRecord(nameRecord))
				return;
			string name = GetValidName(nameRecord);
			lock (SyncObject)
			{
				int hash = name.GetHashCode();
				// Arrays are replaced, not grown in place: a copy one slot longer receives the new
				// descriptor, so 2 entries become 3.
				RecordDescriptor[] list = (RecordDescriptor[])_IndexByName[hash];
				if (list == null)
					_IndexByName[hash] = new RecordDescriptor[] { RecordDescriptor.Create(nameRecord) };
				else
				{
					RecordDescriptor[] updated = new RecordDescriptor[list.Length + 1];
					list.CopyTo(updated, 0);
					updated[list.Length] = RecordDescriptor.Create(nameRecord);
					_IndexByName[hash] = updated;
				}
			}
		}

		protected override void InvalidateRecordIndex(ICachedRecord record)
		{
			QualifiedNamesRecord nameRecord = record as QualifiedNamesRecord;
			// Namespace records are not looked up for removal.
			if (nameRecord == null || nameRecord.IsNamespace)
				return;
			string name = GetValidName(nameRecord);
			lock (SyncObject)
			{
				RecordDescriptor[] list = (RecordDescriptor[])_IndexByName[name.GetHashCode()];
				if (list == null)
					return;
				RemoveRecord(list, record);
			}
		}

		public override bool SupportsAsyncMode { get { return true; } }
		public override void RebuildIndexPartAsync(string tableName, bool invalidate)
		{
			// The provider is looked up by name and the task is queued under the owning service's
			// lock; if no provider is registered, the call does nothing.
			lock (Owner.SyncObject)
			{
				IndexBuildingTaskProvider provider = (IndexBuildingTaskProvider)ImportNamespace.Instance.TaskService.GetProvider("IndexBuildingTaskProvider");
				if (provider != null)
					provider.ProvideTask(tableName, invalidate);
			}
		}

		public IEnumerable<ICachedRecord> GetIndexedRecords(string typeName)
		{
			// Takes the owner's lock before the index's own lock.
			lock (Owner.SyncObject)
			{
				lock (SyncObject)
				{
					// The caller must pass the bare name, since a name with a backquote suffix
					// hashes differently from the indexed names.
					RecordDescriptor[] list = (RecordDescriptor[])_IndexByName[typeName.GetHashCode()];
					List<ICachedRecord> result = new List<ICachedRecord>();
					if (list == null)
						return result;
					// Set before the try, so if BeginReadTables throws, the finally block ends
					// reads on an empty set.
					HashSet<string> tableNames = new HashSet<string>();
					try
					{
						tableNames = BeginReadTables(list);
						foreach (var desc in list)
							if (!desc.IsEmpty)
							{
								ICachedTable table = RequestTable(desc.TableName);
								if (table != null)
								{
									// Descriptors whose record is no longer in the table are
									// skipped.
									ICachedRecord record = (ICachedRecord)table.GetRecord(desc.RecordKey);
									if (record != null)
										result.Add(record);
								}
							}
						return result;
					}
					finally
					{
						EndReadTables(tableNames);
					}
				}
			}
		}
	}
}
