/*
 * Pools EditPoint objects on top of SharedObjectManager and defers their release. A released point
 * is marked unused and parked in a list. Each editor-idle event then runs the release
 * notifications for at most _MaxCleanUp parked points, returning each one to the available queue
 * while there is room, and Dispose flushes the whole list. The RequestEditPoint overloads allocate
 * points by line and offset, by position, or by source point, using a default name when none is
 * given. All work on the list happens under a lock on the manager.
 */
using DevExpress.CodeRush.Patterns;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EditPointManager : SharedObjectManager
  {
    private const string DEFAULT_NAME = "<NO NAME>";

    private ArrayList _InvalidEditPoints;
    private int _MaxCleanUp;

    private ArrayList InvalidEditPoints
    {
      get
      {
        if (_InvalidEditPoints == null)
          _InvalidEditPoints = new ArrayList();

        return _InvalidEditPoints;
      }
    }

    public EditPointManager()
      : this(1000)
    { }

    /// <summary>
    /// Values below 10 are raised to 10, so each idle pass may clean at least that many; the idle
    /// handler stays subscribed until Dispose.
    /// </summary>
    public EditPointManager(int maxCleanUp)
    {
      if (maxCleanUp < 10)
        maxCleanUp = 10;

      _MaxCleanUp = maxCleanUp;

      EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
    }

    protected override SharedObject CreateObject()
    {
      return new EditPoint();
    }

    protected override void Dispose(bool disposing)
    {
      lock (this)
      {
        if (disposing)
        {
          EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
          CleanUpAllInvalidEditPoints();
          InvalidEditPoints.Clear();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Instead of releasing the object at once, parks it; its release events run during a later
    /// cleanup pass.
    /// </summary>
    protected internal override void ReleaseObject(SharedObject obj)
    {
      lock (this)
      {
        SetInUse(obj, false);
        InvalidEditPoints.Add(obj);
      }
    }

    private void ehEditorIdle(EditorIdleEventArgs e)
    {
      CleanUpInvalidEditPoints();
    }

    private void CleanUpAllInvalidEditPoints()
    {
      CleanUpInvalidEditPoints(InvalidEditPoints.Count);
    }

    private void CleanUpInvalidEditPoints()
    {
      CleanUpInvalidEditPoints(Math.Min(_MaxCleanUp, InvalidEditPoints.Count));
    }

    /// <summary>
    /// Processes the first count parked entries in order, then removes all of them, including
    /// entries that were not EditPoints; points beyond MaxCapacity are notified but not requeued.
    /// </summary>
    private void CleanUpInvalidEditPoints(int count)
    {
      lock (this)
      {
        for (int i = 0; i < count; i++)
        {
          EditPoint point = InvalidEditPoints[i] as EditPoint;
          if (point == null)
            continue;
          OnReleasing(point);
          TriggerOnRelease(point);
          if (AvailableObjects.Count < MaxCapacity)
            AvailableObjects.Enqueue(point);
          OnReleased(point);
        }
        InvalidEditPoints.RemoveRange(0, count);
      }
    }

    public EditPoint RequestEditPoint(TextDocument textDoc, int line, int offset)
    {
      return RequestEditPoint(textDoc, line, offset, DEFAULT_NAME);
    }
    public EditPoint RequestEditPoint(TextDocument textDoc, int line, int offset, string name)
    {
      return (EditPoint)Allocate(EditPoint.CreateType.ByLineOffset, textDoc, line, offset, name);
    }
    public EditPoint RequestEditPoint(TextDocument textDoc, int position)
    {
      return RequestEditPoint(textDoc, position, DEFAULT_NAME);
    }
    public EditPoint RequestEditPoint(TextDocument textDoc, int position, string name)
    {
      return (EditPoint)Allocate(EditPoint.CreateType.ByPosition, textDoc, position, name);
    }
    public EditPoint RequestEditPoint(TextDocument textDoc, SourcePoint point)
    {
      return RequestEditPoint(textDoc, point, DEFAULT_NAME);
    }
    public EditPoint RequestEditPoint(TextDocument textDoc, SourcePoint point, string name)
    {
      return (EditPoint)Allocate(EditPoint.CreateType.BySourcePoint, textDoc, point, name);
    }

    public int InvalidCount
    {
      get { return InvalidEditPoints.Count; }
    }
  }
}
