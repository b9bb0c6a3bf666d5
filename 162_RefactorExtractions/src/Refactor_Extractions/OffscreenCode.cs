/*
 * Tracks magnifier windows in a static table keyed by integer handles, which callers keep and pass
 * back to hide them. Show opens a window only when part of the source range lies outside the text
 * view, and otherwise returns -1, which GetWindow and the hide methods treat as no window.
 */
using System;
using System.Drawing;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions {
  public class OffscreenCode {
    /// <summary>
    /// Leaves the table untouched so HideAllWindows can enumerate Keys; removing entries during
    /// that enumeration would throw.
    /// </summary>
    private static bool HideWindowWithoutRemovingKey(int handle) {
      FrmCodeMagnifier window = GetWindow(handle);
      if (window == null) return false;
      window.Close();
      return true;
    }
    private static Hashtable _Windows = new Hashtable();
    private static int _NextHandle = 0;
    public static int Show(TextView textView, SourceRange sourceRange, Color borderColor) {
      // Exit if start and end of source range are visible in textView.
      if (textView.LineOffsetIsVisible(sourceRange.Start) &&
        textView.LineOffsetIsVisible(sourceRange.End))
        return -1;
      // Handles start at 1 and climb; after int.MaxValue - 1 the counter resets to 0, so -1 is
      // never returned for a real window.
      _NextHandle++;
      if (_NextHandle == int.MaxValue)
        _NextHandle = 0;
      FrmCodeMagnifier form = new FrmCodeMagnifier();
      form.Show();
      _Windows.Add(_NextHandle, form);
      return _NextHandle;
    }
    public static FrmCodeMagnifier GetWindow(int handle) {
      if (handle == -1) return null;
      // Unknown or already hidden handles yield null, so hiding one twice does nothing.
      if (!_Windows.Contains(handle)) return null;
      return (_Windows[handle] as FrmCodeMagnifier);
    }
    public static void HideWindow(int handle) {
      if (HideWindowWithoutRemovingKey(handle))
        _Windows.Remove(handle);
    }
    public static void HideWindows(params int[] handles) {
      foreach (int handle in handles)
        HideWindow(handle);
    }
    public static void HideAllWindows() {
      foreach(int handle in _Windows.Keys)
        HideWindowWithoutRemovingKey(handle);
      _Windows.Clear();
    }
  }
}
