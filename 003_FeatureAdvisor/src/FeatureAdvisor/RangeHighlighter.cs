/*
 * Highlights source ranges in a text view and clears the highlights after five seconds or as soon
 * as any text buffer changes. Add first calls Remove, then builds one highlighter per range that
 * is neither empty nor a point, trimmed through AdvisingHelper, and restarts the shared timer.
 * Remove stops the timer, disposes every adornment and drops the list. Assigning the list through
 * its property also attaches or detaches the buffer-change handler, so that handler is live only
 * while highlights exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Threading;
using System.Runtime;

namespace FeatureAdvisor
{
  public class RangeHighlighter
  {
    static RangeHighlighter _Instance;
    public static RangeHighlighter Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = new RangeHighlighter();
        return _Instance;
      }
    }
    List<BlockHighlighter> _Highlighters;
    /// <summary>
    /// A non-null value subscribes ehTextBufferChanged and null unsubscribes it; Add assigns only
    /// when the list is null and Remove assigns null only after a non-null check, so each
    /// subscription is matched by one removal.
    /// </summary>
    List<BlockHighlighter> Highlighters
    {
      get
      {
        return _Highlighters;
      }
      set
      {
        if (value == null)
          EventNexus.TextBufferChanged -= new DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventHandler(ehTextBufferChanged);
        else
          EventNexus.TextBufferChanged += new DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventHandler(ehTextBufferChanged);
        _Highlighters = value;
      }
    }

    /// <summary>
    /// Can be called repeatedly: the timer is stopped first, and with no highlights the method
    /// returns early.
    /// </summary>
    public void Remove()
    {
      Timer.Stop();
      if (Highlighters == null)
        return;
      foreach (BlockHighlighter highlighter in Highlighters)
        highlighter.DisposeSelectionAdornment();
      Highlighters = null;
    }

    public bool Enabled { get; set; }
    /// <summary>
    /// Does nothing when Enabled is false, so earlier highlights stay. If every range is empty or a
    /// point, the list stays null and nothing subscribes, yet the timer still starts and its tick
    /// just calls Remove.
    /// </summary>
    public void Add(TextView textView, SourceRange[] ranges)
    {
      if (!Enabled)
        return;
      // Stops the timer, so the Start at the end counts the full interval again from this call.
      Remove();
      DevExpress.ZenmeRix.Platform.Drawing.Color color = DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb(70, 153, 212);
      foreach (SourceRange range in ranges)
        if (!range.IsEmpty && !range.IsPoint)
        {
          BlockHighlighter highlighter = new BlockHighlighter();
          highlighter.DrawSelectionBars = true;
          highlighter.FillRange = true;
          highlighter.OutlineRange = true;
          highlighter.SelectionBarStyle = DevExpress.CodeRush.PlugInCore.Adornments.SelectionBarStyle.Thin;
          SourceRange range2 = AdvisingHelper.GetTrimmedRange(textView.TextDocument, range);
          highlighter.Select(textView, range2, color, 0.1, 0.3);
          if (Highlighters == null)
            Highlighters = new List<BlockHighlighter>();
          Highlighters.Add(highlighter);
        }
      Timer.Start();
    }

    System.Windows.Forms.Timer _Timer;
    public System.Windows.Forms.Timer Timer
    {
      get
      {
        if (_Timer == null)
        {
          _Timer = new System.Windows.Forms.Timer();
          // The interval is in milliseconds, so highlights last five seconds.
          _Timer.Interval = 5000;
          _Timer.Tick += new EventHandler(ehTimerTick);
        }
        return _Timer;
      }
    }

    private void ehTextBufferChanged(DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventArgs ea)
    {
      Remove();
    }

    /// <summary>
    /// Remove stops the timer, so each Start leads to at most one timed clear; exceptions are
    /// logged rather than left to reach the message loop.
    /// </summary>
    private void ehTimerTick(object sender, EventArgs e)
    {
      try
      {
        Remove();
      }
      catch (Exception ex)
      {
        DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
      }
    }
  }
}
