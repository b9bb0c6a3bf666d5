/*
 * Wraps a per-name random-access record store behind a table interface for a caching service,
 * stamping each record it hands out or accepts with this table and raising change events after
 * adds, updates and removals. Every member locks the owner's SyncObject, so all tables of one
 * service serialize against each other. The store is created lazily through Storage, which
 * BeginRead and BeginUpdate touch; the record methods use the field directly, so one of those must
 * run first. Dispose drops the store, and a later Storage access builds a fresh one.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace CR_ImportNamespace.Caching {
	public class CachedTable<Record> : ICachedTable, IDisposable where Record : ICachedRecord, new() {
		#region Fields
		ICachingService _Owner;
		RandomAccessRecordStorage<Record> _Storage;
		string _Name;
		string _SystemName;
		#endregion
		public CachedTable(ICachingService owner, string name, string systemName) {
			_Owner = owner;
			_Name = name;
			_SystemName = systemName;
		}
		/// <summary>
		/// Builds the store from the owner's path and cache version and subscribes to invalidation,
		/// so a store that goes stale surfaces to listeners as TableMissed.
		/// </summary>
		private void RequestStorage(ref RandomAccessRecordStorage<Record> storage) {
			lock(_Owner.SyncObject) {
				string path = _Owner.GetStoragePath(_SystemName);
				int cacheVersion = _Owner.GetCacheVersion();
				storage = new RandomAccessRecordStorage<Record>(path, cacheVersion, _Name);
				storage.StorageInvalidated += ehStorageInvalidated;
			}
		}
		void ehStorageInvalidated(IRecordStorage storage) {
			lock(_Owner.SyncObject) {
				if(TableMissed != null)
					TableMissed(this);
			}
		}
		IEnumerable<IRecord> ICachedTable.GetRecords() {
			return ((ICachedTable)this).GetRecords(true);
		}
		IEnumerable<IRecord> ICachedTable.GetRecords(bool existingOnly) {
			lock(_Owner.SyncObject) {
				foreach(Record record in _Storage.GetRecords(existingOnly)) {
					record.Table = this;
					yield return record;
				}
			}
		}
		IRecord ICachedTable.GetRecord(long key) {
			lock(_Owner.SyncObject) {
				Record record = _Storage.ReadRecord(key);
				record.Table = this;
				return record;
			}
		}
		public RandomAccessRecordStorage<Record> Storage {
			get {
				if(_Storage == null)
					RequestStorage(ref _Storage);
				return _Storage;
			}
		}
		public string Name { get { return _Name; } }
		public ICachingService Owner { get { return _Owner; } }
		public IEnumerable<Record> GetRecords() {
			return GetRecords(true);
		}
		/// <summary>
		/// Being an iterator, the lock is taken on the first MoveNext and held until the
		/// enumeration finishes or is disposed, so a caller that stops early without disposing
		/// keeps the lock.
		/// </summary>
		public IEnumerable<Record> GetRecords(bool existingOnly) {
			lock(_Owner.SyncObject) {
				foreach(Record record in _Storage.GetRecords(existingOnly)) {
					record.Table = this;
					yield return record;
				}
			}
		}
		public Record GetRecord(long key) {
			lock(_Owner.SyncObject) {
				Record record = _Storage.ReadRecord(key);
				record.Table = this;
				return record;
			}
		}
		/// <summary>
		/// Brackets the read with BeginRead and EndRead; BeginRead also creates the store if
		/// needed, and the finally releases the read even when ReadRecord throws.
		/// </summary>
		public IRecord GetRecordSync(long key) {
			lock(_Owner.SyncObject) {
				try {
					BeginRead();
					return GetRecord(key);
				}
				finally {
					EndRead();
				}
			}
		}
		public long AddRecord(ICachedRecord record) {
			lock(_Owner.SyncObject) {
				long newKey = _Storage.AddNewRecord((Record)record);
				record.Table = this;
				if(AddedNewRecord != null)
					AddedNewRecord(this, record);
				return newKey;
			}
		}
		#region events
		public event RemovedRecordsEventHandler RemovedRecords;
		public event AddedNewRecordEventHandler AddedNewRecord;
		public event UpdatedRecordEventHandler UpdatedRecord;
		public event TableMissedEventHandler TableMissed;
		public event TableDisposedEventHandler TableDisposed;
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Subscribers hear TableDisposed while the store still exists; nulling the field lets
		/// Storage recreate it on next use.
		/// </summary>
		public void Dispose() {
			lock(_Owner.SyncObject) {
				if(TableDisposed != null)
					TableDisposed(this);
				if(_Storage != null)
					_Storage.Dispose();
				_Storage = null;
			}
		}
		#endregion
		public void BeginUpdate() {
			lock(_Owner.SyncObject) {
				Storage.BeginWrite();
			}
		}
		/// <summary>
		/// Skips the call when no store was ever created, so an EndUpdate after Dispose does
		/// nothing.
		/// </summary>
		public void EndUpdate() {
			lock(_Owner.SyncObject) {
				if(_Storage != null)
					_Storage.EndWrite();
			}
		}
		public void BeginRead() {
			lock(_Owner.SyncObject) {
				Storage.BeginRead();
			}
		}
		public void EndRead() {
			lock(_Owner.SyncObject) {
				if(_Storage != null)
					_Storage.EndRead();
			}
		}
		/// <summary>
		/// This method takes the same lock as the other mutating methods.
		/// </summary>
		public void UpdateRecord(ICachedRecord record, bool raiseEvent = true) {
			lock(_Owner.SyncObject) {
				_Storage.UpdateRecord((Record)record);
				if(raiseEvent && UpdatedRecord != null)
					UpdatedRecord(this, new List<ICachedRecord>() { record });
			}
		}
		public void RemoveRecord(ICachedRecord record) {
			lock(_Owner.SyncObject) {
				_Storage.RemoveRecord((Record)record);
				if(RemovedRecords != null)
					RemovedRecords(this, new List<ICachedRecord>() { record });
			}
		}
		/// <summary>
		/// records is enumerated twice, once here and again by any RemovedRecords handler, so a
		/// lazy sequence should yield the same items each time; one event covers the whole batch.
		/// </summary>
		public void RemoveRecords(IEnumerable<ICachedRecord> records) {
			lock(_Owner.SyncObject) {
				foreach(ICachedRecord record in records) {
					Record r = (Record)record;
					_Storage.RemoveRecord(r);
				}
				if(RemovedRecords != null)
					RemovedRecords(this, records);
			}
		}
	}
}
