/*
 * Polls a rectangle supplied by the subclass through GetVSTickler every 400 ms on a Windows Forms
 * timer, and tells each registered listener when that rectangle changes. Registering the first
 * listener starts the timer. Removing the last listener, or calling Stop, stops and disposes it.
 * Each tick goes through OnTimerTick to SetNewRect, which compares the new rectangle with the last
 * one. An exception thrown during a tick is logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core {
  public abstract class VSSmartTagMonitor {
    List<IVSSmartTagListener> _Listeners;
    /// <summary>
    /// Starts empty, so listeners hear nothing until a polled rectangle is first non-empty.
    /// </summary>
    Rect _LastVSSmartTagRect = Rect.Empty;
    TextView _View;
    System.Windows.Forms.Timer _Timer;

    public List<IVSSmartTagListener> Listeners {
      get {
        if (_Listeners == null)
          _Listeners = new List<IVSSmartTagListener>();
        return _Listeners;
      }
    }
    protected abstract Rect GetVSTickler();
    public VSSmartTagMonitor(TextView view) {
      _View = view;
    }
    protected void StartTimer() {
      // The guard keeps repeated registrations from creating a second timer or attaching the Tick
      // handler twice.
      if (_Timer == null) {
        _Timer = new System.Windows.Forms.Timer();
        _Timer.Tick += new EventHandler(Timer_Tick);
        _Timer.Interval = 400;
        _Timer.Start();
      }
    }
    protected void StopTimer() {
      if (_Timer == null)
        return;
      _Timer.Stop();
      _Timer.Tick -= new EventHandler(Timer_Tick);
      _Timer.Dispose();
      _Timer = null;
    }
    protected virtual void OnTimerTick() {
      Rect newVSSmartTagRect = GetVSTickler();
      SetNewRect(newVSSmartTagRect);
    }
    protected void SetNewRect(Rect newRect) {
      // Going from empty to empty counts as no change, however the two empty values compare.
      if (_LastVSSmartTagRect.IsEmpty && newRect.IsEmpty)
        return;
      if (_LastVSSmartTagRect == newRect)
        return;
      _LastVSSmartTagRect = newRect;
      // Listeners are notified once per change, so polling A, A, B sends A, then B.
      foreach (IVSSmartTagListener listener in Listeners)
        listener.VSSmartTagPositionChanged(_LastVSSmartTagRect);
    }
    void Timer_Tick(object sender, EventArgs e) {
      try {
        OnTimerTick();
      } catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    protected Rect LastVSSmartTagRect {
      get { return _LastVSSmartTagRect; }
      set { _LastVSSmartTagRect = value; }
    }
    public virtual void RegisterListener(IVSSmartTagListener listener) {
      if (listener != null)
        Listeners.Add(listener);
      // This check also runs for a null listener, so a null registration still starts the timer
      // when the list already has listeners.
      if (Listeners.Count > 0)
        StartTimer();
    }
    public virtual void UnRegisterListener(IVSSmartTagListener listener) {
      if (listener == null)
        return;
      if (_Listeners == null)
        return;
      if (_Listeners.Contains(listener))
        _Listeners.Remove(listener);
      if (_Listeners.Count == 0)
        StopTimer();
    }
    public virtual Rect GetLastVSSmartTagPosition() {
      return LastVSSmartTagRect;
    }
    public virtual void Stop() {
      StopTimer();
      // Clears the list without notifying listeners; a later RegisterListener recreates it through
      // the Listeners property.
      _Listeners = null;
    }
    public TextView View {
      get { return _View; }
      set { _View = value; }
    }
  }
}
