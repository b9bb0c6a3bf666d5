/*
 * Paints the solution-wide issue strip in a text view's bottom margin as three adornment layers: a
 * background, the issue marks, and a foreground given ZIndex 1. Project painters are built lazily
 * from the active solution and kept in static state on SolutionPainter, together with the total
 * file count and the width each file gets in the margin. Invalidate drops that state and repaints
 * every layer, while PaintIssues replaces only the issue layer, which it identifies by one shared
 * owner object. The per-width file images are converted once in the static constructor and exposed
 * through static properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace CR_CodeIssueUI {
  public class WpfSolutionPainter : IAdornmentOwner {
    const string STR_BottomMarginName = "CR_BottomMargin";
    const string STR_BottomMarginHolderName = "CR_BottomMargin";
    
    static DevExpress.ZenmeRix.Platform.Drawing.Image _PlFileImage2px;
    static DevExpress.ZenmeRix.Platform.Drawing.Image _PlFileImage3px;
    static DevExpress.ZenmeRix.Platform.Drawing.Image _PlFileImage4px;
    static DevExpress.ZenmeRix.Platform.Drawing.Image _PlFileImage5px;

    static SolutionIssuesAdornmentOwner _AdornmentOwner;

    static WpfSolutionPainter() {
      LoadImages();
    }

    static void LoadImages() {
      // If a conversion throws, the exception is logged and that image and every one after it stay
      // null; the exception does not escape the static constructor.
      try {
        _PlFileImage2px = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(SolutionPainter.FileImage2px);
        _PlFileImage3px = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(SolutionPainter.FileImage3px);
        _PlFileImage4px = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(SolutionPainter.FileImage4px);
        _PlFileImage5px = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(SolutionPainter.FileImage5px);
      }
      catch (Exception ex) {
        Log.SendException("Could not load FilePainter images from CodeSmellEnginePlugIn.", ex);
      }
    }
    static void PaintBackground(TextView view, IAdornmentsHolder holder, IComplexMarginPart margin) {
      // Every layer is bound to point (0,0) of the view rather than to a document range.
      IElementFrame frame = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
      SolutionBackgroundAdornment a = new SolutionBackgroundAdornment("Code Issues", frame, margin);
      holder.AddAdornment(a);
    }
    static void PaintForeground(TextView view, IAdornmentsHolder holder, IComplexMarginPart margin) {
      IElementFrame frame = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
      SolutionForegroundAdornment a = new SolutionForegroundAdornment("Code Issues", frame, margin);
      // Only the foreground layer gets a ZIndex; the background and issue layers set none.
      a.RegisterProperty("ZIndex", new IntProperty(1));
      holder.AddAdornment(a);
    }
    static void PaintIssues(TextView view, IAdornmentsHolder holder, IComplexMarginPart margin) {
      IElementFrame frame = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
      SolutionIssuesAdornment a = new SolutionIssuesAdornment("Code Issues", frame, margin);
      // Tagging the layer with the shared owner lets PaintIssues(TextView) remove exactly this
      // layer later without touching the background or the foreground.
      a.Owner = AdornmentOwner;
      holder.AddAdornment(a);
    }

    /// <summary>
    /// Assigns each non-empty project a starting file index. Example: projects with 3, 0 and 5
    /// files give painters starting at 0 and 3, the empty project is skipped, and TotalFiles
    /// becomes 8. With no active solution, the list stays empty and TotalFiles keeps its previous
    /// value.
    /// </summary>
    static void RebuildProjectPainters() {
      SolutionPainter.ProjectPainters = new List<ProjectPainter>();
      SolutionElement solution = CodeRush.Source.ActiveSolution;
      if (solution == null)
        return;
      int firstFile = 0;
      foreach (ProjectElement project in solution.AllProjects) {
        WpfProjectPainter painter = new WpfProjectPainter(firstFile, project);
        if (painter.NumFiles == 0)
          continue;
        SolutionPainter.ProjectPainters.Add(painter);
        firstFile += painter.NumFiles;
      }
      SolutionPainter.TotalFiles = firstFile;
    }
    public static IComplexMarginPart GetMargin(TextView view, string name) {
      return CodeRush.Margins.FindMargin(view, name);
    }
    public static AdornmentsHost GetAdornmentsHost(TextView view) {
      if (view == null)
        return null;
      return view.GetAdornmentsHost();
    }
    public static IAdornmentsHolder GetAdornmentsHolder(TextView view, string holderName) {
      AdornmentsHost host = GetAdornmentsHost(view);
      if (host == null)
        return null;
      return host.FindHolder(holderName);
    }
    /// <summary>
    /// Setting ProjectPainters to null makes the next PaintIssues(TextView) rebuild it from the
    /// current solution.
    /// </summary>
    public static void Invalidate() {
      SolutionPainter.ProjectPainters = null;
      SolutionPainter.TotalFiles = 0;
      var textViews = CodeRush.TextViews;
      if (textViews == null || textViews.Count <= 0)
        return;
      foreach (var textView in CodeRush.TextViews)
        Invalidate((TextView)textView);
    }
    public static void Invalidate(TextView view) {
      IComplexMarginPart margin = GetMargin(view, STR_BottomMarginName);
      IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_BottomMarginHolderName);
      if (margin == null || holder == null)
        return;
      holder.Clear();
      PaintBackground(view, holder, margin);
      // This call finds the margin and holder again and removes only the issue layer, which is
      // already empty after Clear, before adding the issue layer between the background and the
      // foreground.
      PaintIssues(view);
      PaintForeground(view, holder, margin);
    }

    public static void PaintIssues() {
      var textViews = CodeRush.TextViews;
      if (textViews == null || textViews.Count <= 0)
        return;
      foreach (var textView in textViews)
        PaintIssues((TextView)textView);
    }
    public static void PaintIssues(TextView view) {
      IComplexMarginPart margin = GetMargin(view, STR_BottomMarginName);
      IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_BottomMarginHolderName);
      if (margin == null || holder == null)
        return;
      // Only adornments tagged with the shared owner are removed, so the background and foreground
      // stay in place.
      List<IAdornmentOwner> owners = new List<IAdornmentOwner>();
      owners.Add(AdornmentOwner);
      holder.RemoveAdornments(owners);
      if (SolutionPainter.ProjectPainters == null)
        RebuildProjectPainters();
      // With no files, the old issue layer has still been removed, but nothing is redrawn.
      if (SolutionPainter.TotalFiles <= 0)
        return;
      // Example: a margin 600 units wide and 200 files give each file a width of 3.
      SolutionPainter.FileWidth = (double)margin.Size.Width / (double)SolutionPainter.TotalFiles;
      WpfFilePainter.HighlightImage = null;
      PaintIssues(view, holder, margin);
    }

    /// <summary>
    /// Created on first access and reused afterwards, so every view's issue layer shares one owner.
    /// </summary>
    private static SolutionIssuesAdornmentOwner AdornmentOwner {
      get {
        if (_AdornmentOwner == null)
          _AdornmentOwner = new SolutionIssuesAdornmentOwner();
        return _AdornmentOwner;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DevExpress.ZenmeRix.Platform.Drawing.Image PlFileImage2px { get { return _PlFileImage2px; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DevExpress.ZenmeRix.Platform.Drawing.Image PlFileImage3px { get { return _PlFileImage3px; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DevExpress.ZenmeRix.Platform.Drawing.Image PlFileImage4px { get { return _PlFileImage4px; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DevExpress.ZenmeRix.Platform.Drawing.Image PlFileImage5px { get { return _PlFileImage5px; } }

    /// <summary>
    /// Has no members; its instance serves only as the identity passed to RemoveAdornments.
    /// </summary>
    class SolutionIssuesAdornmentOwner : IAdornmentOwner {
    }
  }
}
