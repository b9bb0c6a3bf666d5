using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Patterns
{
  /// <summary>
  /// A pool of shared objects: Allocate hands out a released object when there is one and makes
  /// a new one (CreateObject) otherwise; a released object waits for the next request, as long as
  /// fewer than MaxCapacity wait.
  /// </summary>
  public abstract class SharedObjectManager : IDisposable
  {
    public const int DefaultMaxCapacity = 100;

    readonly Queue<SharedObject> _AvailableObjects = new Queue<SharedObject>();
    int _MaxCapacity = DefaultMaxCapacity;

    protected abstract SharedObject CreateObject();

    protected SharedObject Allocate(params object[] args)
    {
      SharedObject obj;
      lock (this)
      {
        if (_AvailableObjects.Count > 0)
          obj = _AvailableObjects.Dequeue();
        else
        {
          obj = CreateObject();
          obj.SetManager(this);
          obj.OnCreate(args);
        }
        SetInUse(obj, true);
      }
      obj.OnAllocate(args);
      return obj;
    }

    /// <summary>
    /// Takes the object back: it is no longer in use, drops its state, and waits for the next
    /// request unless the pool is full.
    /// </summary>
    protected internal virtual void ReleaseObject(SharedObject obj)
    {
      lock (this)
      {
        OnReleasing(obj);
        SetInUse(obj, false);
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
    /// <summary>
    /// Called before a released object drops its state, and after it went back to the pool.
    /// </summary>
    protected virtual void OnReleasing(SharedObject obj)
    {
    }
    protected virtual void OnReleased(SharedObject obj)
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        lock (this)
          _AvailableObjects.Clear();
    }

    protected Queue<SharedObject> AvailableObjects
    {
      get { return _AvailableObjects; }
    }
    /// <summary>
    /// How many released objects the pool keeps at most.
    /// </summary>
    public int MaxCapacity
    {
      get { return _MaxCapacity; }
      set { _MaxCapacity = value; }
    }
  }
}
