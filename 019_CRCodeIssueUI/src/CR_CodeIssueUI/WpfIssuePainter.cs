/*
 * Paints code-issue marks in the WPF indicator margin, each class overriding DrawIssue for one
 * kind of mark. The two background painters shade the vertical extent of multi-line issues with a
 * blend of the issue colour and the background. The gap painter and the issue painter each draw a
 * short bar at the issue's middle offset, inset two pixels from each side. Colours come from
 * IssueColors and are converted to platform colours before drawing; positions come from base-class
 * helpers and PainterRect.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace CR_CodeIssueUI
{
  internal class WpfIssueBackgroundPainter : IssueGapBackgroundPainter
  {
    public WpfIssueBackgroundPainter(object context, TextView view, TextDocument document, Rectangle rect,
      int viewStartY, int viewStopY, System.Drawing.Color backgroundColor)
      : base(context, view, document, rect, viewStartY, viewStopY, backgroundColor)
    {
    }
    protected override IssuePaintProcessor GetPaintProcessor()
    {
      return new IssueBackgroundPaintProcessor();
    }

    public override void DrawIssue(CodeIssue issue)
    {
      Rect paintRect = (Rect)PlatformEngine.Convert<Rectangle>(PainterRect);
      DevExpress.CodeRush.StructuralParser.SourceRange issueRange = issue.Range;
      if (issueRange.LineCount < 2)
        return;
      double width = paintRect.Width;
      double y = issueRange.Start.Line*YScale - 1;
      double y2 = issueRange.End.Line*YScale + 1;
      System.Drawing.Color issueColor = IssueColors.GetCodeIssueColor(issue);

      Color fillColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(issueColor, BackgroundColor, 8));
      // An issue wholly outside the view band gets one weight-8 rectangle and no inner shading.
      if ((y2 < ViewStartY) || (y > ViewStopY))
      {
        Context.DrawRectangle(fillColor, fillColor, new Rect(paintRect.X, y, width, y2 - y));
        return;
      }
      if (y < ViewStartY)
        Context.DrawRectangle(fillColor, fillColor, new Rect(paintRect.X, y, width, ViewStartY - y));
      if (y2 > ViewStopY)
        Context.DrawRectangle(fillColor, fillColor, new Rect(paintRect.X, ViewStopY, width, y2 - ViewStopY));

      // Clipping to the band only after the outer parts are drawn leaves just the inside for the
      // weight-16 fill.
      if (y < ViewStartY)
        y = ViewStartY;
      if (y2 > ViewStopY)
        y2 = ViewStopY;
      fillColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(issueColor, BackgroundColor, 16));
      Context.DrawRectangle(fillColor, fillColor, new Rect(paintRect.X, y, width, y2 - y));
    }
  }
  
  internal class WpfIssueGapBackgroundPainter : IssuePainterBase
  {
    int _ViewStartY;
    int _ViewStopY;
    System.Drawing.Color _BackgroundColor;

    /// <summary>
    /// The base constructor here takes no view band or background colour, so this class keeps its
    /// own copies and exposes them as properties.
    /// </summary>
    public WpfIssueGapBackgroundPainter(object context, TextView view, TextDocument document, Rectangle rect, int viewStartY, int viewStopY, System.Drawing.Color backgroundColor)
      : base(context, view, document, rect)
    {
      _ViewStartY = viewStartY;
      _ViewStopY = viewStopY;
      _BackgroundColor = backgroundColor;
    }
    protected override IssuePaintProcessor GetPaintProcessor()
    {
      return new IssueBackgroundPaintProcessor();
    }

    /// <summary>
    /// Skips issues that start and end on one line, then fills between the gap offsets the base
    /// computes, using a weight-8 blend of issue and background colour.
    /// </summary>
    public override void DrawIssue(CodeIssue issue)
    {
      if (issue == null)
        return;
      var issueRange = issue.Range;
      if (issueRange.Start.Line == issueRange.End.Line) return;
      int topY, bottomY;
      GetGapOffsetsForIssueBackground(issue, out topY, out bottomY);
      Rect paintRect = (Rect)PlatformEngine.Convert<Rectangle>(PainterRect);
      
      var issueColor = IssueColors.GetCodeIssueColor(issue);
      var fillColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(issueColor, BackgroundColor, 8));
      Context.DrawRectangle(fillColor, fillColor, new Rect(paintRect.X, topY, paintRect.Width, bottomY - topY));
    }
    public int ViewStartY
    {
      get { return _ViewStartY; }
    }
    public int ViewStopY
    {
      get { return _ViewStopY; }
    }
    public System.Drawing.Color BackgroundColor
    {
      get { return _BackgroundColor; }
    }
  }
  class WpfIssueGapPainter : IssuePainterBase
  {
    /// <summary>
    /// Takes the document from the view itself.
    /// </summary>
    public WpfIssueGapPainter(object context, TextView view, Rectangle rect)
      : base(context, view, view.TextDocument, rect)
    {

    }
    public WpfIssueGapPainter(object context, TextView view, TextDocument document, Rectangle rect)
      : base(context, view, document, rect)
    {
    }
    /// <summary>
    /// Draws a two-pixel-tall rectangle centred on the middle gap offset. It passes the issue
    /// colour and a weight-45 blend of the indicator margin background with the issue colour.
    /// </summary>
    public override void DrawIssue(CodeIssue issue)
    {
      if (issue == null)
        return;

      System.Drawing.Color issueColor = IssueColors.GetCodeIssueColor(issue);
      Color mainColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(IssueColors.GetCodeIssueColor(issue));
      Color fillColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, issueColor, 45));
      Rect paintRect = (Rect)PlatformEngine.Convert<Rectangle>(PainterRect);
      int middleY = GetMiddleGapOffsetsForIssue(issue);
      Context.DrawRectangle(mainColor, fillColor, null, new Rect(paintRect.X + 2, middleY - 1, paintRect.Width - 4, 2));
    }
  }
  class WpfIssuePainter : IssuePainterBase
  {
    public WpfIssuePainter(object context, TextView view, TextDocument document, Rectangle rect)
      : base(context, view, document, rect)
    {
    }
    /// <summary>
    /// The bar spans the truncated values of middle - 1 and middle + 1, with the top clamped at 0,
    /// so it shrinks at the very top. A middle of 0 gives y = 0, y2 = 1 and a one-pixel bar.
    /// </summary>
    public override void DrawIssue(CodeIssue issue)
    {
      if (issue == null)
        return;

      Rect paintRect = (Rect)PlatformEngine.Convert<Rectangle>(PainterRect);
      var width = paintRect.Width;
      
      double middle = GetMiddleGapOffsetsForIssue(issue);
      double y = (int)(middle - 1d);
      if (y < 0d)
        y = 0d;
      double y2 = (int)(middle + 1d);

      System.Drawing.Color issueColor = IssueColors.GetCodeIssueColor(issue);
      Color fillColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(issueColor);
      Color borderColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, issueColor, 45));
      Context.DrawRectangle(fillColor, borderColor, null, new Rect(paintRect.X + 2, y, width - 4, y2 - y));
    }
  }
}
