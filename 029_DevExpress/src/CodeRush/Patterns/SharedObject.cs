using System;

namespace DevExpress.CodeRush.Patterns
{
  /// <summary>
  /// An object of a SharedObjectManager's pool: created once (OnCreate), then handed out
  /// (OnAllocate) and given back (Release, then OnRelease) again and again.
  /// </summary>
  public abstract class SharedObject
  {
    SharedObjectManager _Manager;
    bool _InUse;

    internal void SetManager(SharedObjectManager manager)
    {
      _Manager = manager;
    }
    internal void SetInUse(bool inUse)
    {
      _InUse = inUse;
    }

    /// <summary>
    /// Called once, when the pool creates the object, with the arguments of that first request.
    /// </summary>
    protected internal virtual void OnCreate(object[] args)
    {
    }
    /// <summary>
    /// Called each time the object is handed out, with the request's arguments.
    /// </summary>
    protected internal virtual void OnAllocate(object[] args)
    {
    }
    /// <summary>
    /// Called each time the object goes back to the pool; it drops what the last user left.
    /// </summary>
    protected internal virtual void OnRelease()
    {
    }

    /// <summary>
    /// Gives the object back to its pool; a second call, or one on an object not in use, does
    /// nothing.
    /// </summary>
    public void Release()
    {
      if (!_InUse || _Manager == null)
        return;
      _Manager.ReleaseObject(this);
    }

    public bool InUse
    {
      get { return _InUse; }
    }
  }
}
