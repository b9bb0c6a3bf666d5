/*
 * Background tasks that hold cache tables open for as long as they live. The base constructor
 * subscribes to the owner's AbortTask event and opens an update and a read bracket on each given
 * table; Dispose, or an abort that names one of those tables, closes the brackets under the table
 * owner's lock and then the task-service lock. SyncCacheTask makes Execute run a caller-supplied
 * delegate with a stored argument.
 */
using System;
using System.Collections.Generic;

using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;


namespace CR_ImportNamespace.CustomImplementation
{
	internal class AbortSyncCacheTaskEventArgs : EventArgs {
		public ICollection<ICachedTable> InvalidatedTables;
		public override string ToString() {
			return string.Format("InvalidatedTables={0}", InvalidatedTables);
		}
	}
	public abstract class SyncCacheTaskBase : IBackgroundTask, IDisposable {
		private IBackgroundTaskProvider _Owner;
		private List<ICachedTable> _AttachedTables;
		private object _AttachedTablesSyncObject;
		public SyncCacheTaskBase(IBackgroundTaskProvider owner, params ICachedTable[] syncTables) {
			_Owner = owner;
			_Owner.AbortTask += Owner_AbortTask;
			AttachTables(syncTables);
		}

		#region IDisposable Members

		public virtual void Dispose() {
			DetachTables();
			if (_Owner != null)
				_Owner.AbortTask -= Owner_AbortTask;
			_Owner = null;
		}

		#endregion
		/// <summary>
		/// True when any given table is attached; always false once the tables are detached.
		/// </summary>
		private bool AttachedTablesContains(ICollection<ICachedTable> tables) {
			if (_AttachedTables == null)
				return false;
			foreach (ICachedTable t in tables)
				if (_AttachedTables.Contains(t))
					return true;
			return false;
		}
		/// <summary>
		/// Only aborts carrying AbortSyncCacheTaskEventArgs are acted on; other EventArgs are
		/// ignored.
		/// </summary>
		private void Owner_AbortTask(EventArgs ea) {
			AbortSyncCacheTaskEventArgs args = ea as AbortSyncCacheTaskEventArgs;
			if (args != null && AttachedTablesContains(args.InvalidatedTables))
				DetachTables();
		}
		private void AttachTables(params ICachedTable[] tables) {
			_AttachedTables = new List<ICachedTable>(tables);
			foreach (ICachedTable t in _AttachedTables) {
				// The lock object comes from the first table's owner; later tables' owners are not
				// consulted.
				if (_AttachedTablesSyncObject == null)
					_AttachedTablesSyncObject = t.Owner.SyncObject;
				t.BeginUpdate();
				t.BeginRead();
			}
		}

		private void DetachTables() {
			// The Aborted flag makes a second call, from Dispose after an abort or the reverse,
			// return early so the brackets from AttachTables are not closed twice.
			if (Aborted || AttachedTablesSyncObject == null || Owner == null || Owner.TaskServiceSyncObject == null)
				return;

			Aborted = true;

			lock (AttachedTablesSyncObject) {
				lock (Owner.TaskServiceSyncObject) {
					if (_AttachedTables == null)
						return;
					foreach (ICachedTable t in _AttachedTables) {
						t.EndUpdate();
						t.EndRead();
					}
					_AttachedTables = null;
				}
			}
		}
		public bool Aborted { get; set; }
		public IBackgroundTaskProvider Owner { get { return _Owner; } }
		public bool HasAttachedTables { get { return _AttachedTables != null && _AttachedTables.Count > 0; } }
		public object AttachedTablesSyncObject { get { return _AttachedTablesSyncObject; } }
		/// <summary>
		/// Returns null for an out-of-range index or after detaching, rather than throwing.
		/// </summary>
		public ICachedTable GetAttachedTable(int index) {
			if (_AttachedTables == null || _AttachedTables.Count == 0 || index < 0 || index >= _AttachedTables.Count)
				return null;
			return _AttachedTables[index];
		}
		public abstract void Execute();
	}
	public class SyncCacheTask : SyncCacheTaskBase {
		public delegate void SyncCacheTaskDelegate(SyncCacheTask sender, object argument);
		private object _Argument;
		private SyncCacheTaskDelegate _Delegate;
		public SyncCacheTask(SyncCacheTaskDelegate taskDelegate, object argument, IBackgroundTaskProvider owner, params ICachedTable[] syncTables)
			: base(owner, syncTables) {
			_Delegate = taskDelegate;
			_Argument = argument;
		}
		public override void Execute() {
			// With a null delegate Execute does nothing.
			if (_Delegate != null)
				_Delegate(this, _Argument);
		}

	}

}
