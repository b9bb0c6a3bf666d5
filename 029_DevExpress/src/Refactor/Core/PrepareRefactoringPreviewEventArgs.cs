/*
 * Event data for building a refactoring preview. Handlers add the rectangles to draw, an optional
 * hint legend and a hint caption and text, and can read which sub-menu item was chosen. The
 * rectangle list is created on the first add and dropped by ClearValues, and readers always get
 * copies of it.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class PrepareRefactoringPreviewEventArgs : RefactoringPreviewEventArgs {
    ArrayList _PreviewRectangles;
    SubMenuItem _SelectedSubMenuItem;
    string _HintCaption;
    string _HintText;
    HintSurface _HintLegend;

    /// <summary>
    /// Both base constructors run ClearValues before this body, so the hint texts start empty and
    /// the list starts null.
    /// </summary>
    internal PrepareRefactoringPreviewEventArgs(Rectangle menuRect, SubMenuItem selectedSubMenuItem): base(menuRect) {
      _SelectedSubMenuItem = selectedSubMenuItem;
    }
    internal override void ClearValues() {
      if (_PreviewRectangles != null) {
        _PreviewRectangles.Clear();
        _PreviewRectangles = null;
      }
      if (_HintLegend != null)
        _HintLegend = null;
      _HintCaption = string.Empty;
      _HintText = string.Empty;
      base.ClearValues();
    }
    public void AddPreviewRectangle(Rectangle rect) {
      // Empty rectangles, whose location and size are all zero, are ignored.
      if (rect.IsEmpty)
        return;
      if (_PreviewRectangles == null)
        _PreviewRectangles = new ArrayList();
      _PreviewRectangles.Add(rect);
    }
    public void RemovePreviewRectangle(Rectangle rect) {
      if (_PreviewRectangles == null)
        return;
      Rectangle[] _PreviewRectanglesArray = this.PreviewRectangles;
      // Walks a copy from the end so that RemoveAt keeps matching indices; with A, B, A in the
      // list and A removed, index 2 goes, index 1 stays and index 0 goes, leaving only B.
      for (int i = _PreviewRectanglesArray.Length - 1; i >= 0; i--) {
        if (_PreviewRectanglesArray[i].Equals(rect)) {
          _PreviewRectangles.RemoveAt(i);
        }
      }
    }
    public Rectangle[] PreviewRectangles {
      get {
        // With no list yet, callers get an empty array rather than null.
        if (_PreviewRectangles == null)
          return new Rectangle[0];
        Rectangle[] rectangles = new Rectangle[_PreviewRectangles.Count];
        _PreviewRectangles.CopyTo(rectangles);
        return rectangles;
      }
    }
    public int PreviewRectanglesCount {
      get {
        if (_PreviewRectangles == null)
          return 0;
        else
          return _PreviewRectangles.Count;
      }
    }
    public bool HasHintLegend {
      get { return _HintLegend != null; }
    }
    public HintSurface HintLegend {
      get { return _HintLegend; }
      set { _HintLegend = value; }
    }
    public string HintCaption {
      get { return _HintCaption; }
      set {
        if (value == null)
          value = string.Empty;
        _HintCaption = value;
      }
    }
    public string HintText {
      get { return _HintText; }
      set {
        if (value == null)
          value = string.Empty;
        _HintText = value;
      }
    }
    public SubMenuItem SelectedSubMenuItem {
      get { return _SelectedSubMenuItem; }
    }

    [Obsolete("Use NewElementBuilder method instead.")]
    public ElementBuilder Builder {
      get { return NewElementBuilder(); }
    }
  }
} // End of namespace
