using System;
using System.Collections;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Patterns
{
	/// <summary>
	/// An object that a SharedObjectManager hands out and takes back for reuse: OnCreate runs once
	/// when the pool makes it, OnAllocate on every hand-out, OnRelease when it comes back.
	/// </summary>
	public abstract class SharedObject
	{
		SharedObjectManager _Manager;
		bool _InUse;

		protected internal virtual void OnCreate(object[] args)
		{
		}
		protected internal virtual void OnAllocate(object[] args)
		{
		}
		protected internal virtual void OnRelease()
		{
		}

		/// <summary>Gives the object back to its pool; an object not in use is left alone.</summary>
		public void Release()
		{
			if (!_InUse)
				return;
			if (_Manager != null)
				_Manager.ReleaseObject(this);
			else
			{
				_InUse = false;
				OnRelease();
			}
		}

		public bool InUse { get { return _InUse; } }

		internal SharedObjectManager Manager
		{
			get { return _Manager; }
			set { _Manager = value; }
		}
		internal void SetInUse(bool inUse)
		{
			_InUse = inUse;
		}
	}

	/// <summary>
	/// A pool of shared objects: Allocate reuses a released object when one is waiting, else makes
	/// a new one; released objects wait for reuse up to MaxCapacity.
	/// </summary>
	public abstract class SharedObjectManager : DisposableObject
	{
		readonly Queue _AvailableObjects = new Queue();
		int _MaxCapacity = 1000;

		protected abstract SharedObject CreateObject();

		protected SharedObject Allocate(params object[] args)
		{
			lock (this)
			{
				SharedObject obj = _AvailableObjects.Count > 0 ? (SharedObject)_AvailableObjects.Dequeue() : null;
				if (obj == null)
				{
					obj = CreateObject();
					obj.Manager = this;
					obj.OnCreate(args);
				}
				SetInUse(obj, true);
				obj.OnAllocate(args);
				return obj;
			}
		}
		protected internal virtual void ReleaseObject(SharedObject obj)
		{
			if (obj == null)
				return;
			lock (this)
			{
				if (!obj.InUse)
					return;
				SetInUse(obj, false);
				OnReleasing(obj);
				TriggerOnRelease(obj);
				if (_AvailableObjects.Count < _MaxCapacity)
					_AvailableObjects.Enqueue(obj);
				OnReleased(obj);
			}
		}
		protected void SetInUse(SharedObject obj, bool inUse)
		{
			obj.SetInUse(inUse);
		}
		protected void TriggerOnRelease(SharedObject obj)
		{
			obj.OnRelease();
		}
		protected virtual void OnReleasing(SharedObject obj)
		{
		}
		protected virtual void OnReleased(SharedObject obj)
		{
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				lock (this)
					_AvailableObjects.Clear();
			base.Dispose(disposing);
		}

		protected Queue AvailableObjects { get { return _AvailableObjects; } }
		public int MaxCapacity
		{
			get { return _MaxCapacity; }
			set { _MaxCapacity = Math.Max(value, 0); }
		}
	}
}
