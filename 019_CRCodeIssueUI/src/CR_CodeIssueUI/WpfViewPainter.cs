/*
 * Paints issue marks in a text view's left margin. Code smells and prioritized code issues are
 * fetched for the view, and each one becomes an adornment bound to its document range and colored
 * through IssueColors. Both kinds go through one generic painter, which takes a color lookup for
 * its issue type.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace CR_CodeIssueUI {
  public class WpfViewPainter {
    const string STR_MarginName = "CR_LeftMargin";
    
    static IComplexMarginPart GetMargin(TextView view) {
      return CodeRush.Margins.FindMargin(view, STR_MarginName);
    }

    delegate Color GetIssueColorDelegate<T>(T issue) where T : CodeIssue;
    /// <summary>
    /// Returns without painting when the holder is null or the view has no left margin with this
    /// name.
    /// </summary>
    static void PaintViewIssueElements<T>(TextView view, IAdornmentsHolder holder, IEnumerable<T> elements, GetIssueColorDelegate<T> getColor) where T : CodeIssue {
      IComplexMarginPart margin = GetMargin(view);
      if (holder == null || margin == null)
        return;

      foreach (T issue in elements) {
        var startPoint = issue.Range.Start;
        // Only the line and offset of each end of the range are carried over; the other two
        // arguments are passed as 0.
        DocPoint start = new DocPoint(startPoint.Line, 0, startPoint.Offset, 0);
        var endPoint = issue.Range.End;
        DocPoint end = new DocPoint(endPoint.Line, 0, endPoint.Offset, 0);
        // Each adornment is bound to the start and end document points of its issue, not to a
        // fixed point in the view.
        IElementFrame f = CodeRush.Adornments.BindingManager.CreateDocPointBinding(view, start, end);
        TextViewAdornment a = new ViewIssueViewAdornment("", f, getColor(issue), issue);
        holder.AddAdornment(a);
      }
    }

    static void PaintCodeSmellsInView(TextView view, IAdornmentsHolder holder) {
      var smells = CodeRush.Issues.GetCodeSmellsInView(view);
      PaintViewIssueElements(view, holder, smells, smell => Color.ConvertFrom(IssueColors.GetSmellColor(smell)));
    }
    static void PaintCodeIssuesInView(TextView view, IAdornmentsHolder holder) {
      var issues = CodeRush.Issues.GetIssuesInViewByPriority(view);
      PaintViewIssueElements(view, holder, issues, issue => Color.ConvertFrom(IssueColors.GetCodeIssueColor(issue)));
    }

    /// <summary>
    /// Clears the holder once, then paints both the smells and the issues so that both stay visible.
    /// </summary>
    public static void PaintIssues(TextView view, IAdornmentsHolder holder) {
      // Clears every adornment in the holder before both kinds are painted.
      if (holder != null && GetMargin(view) != null)
        holder.Clear();
      // Smells are added before issues, so the issues, already ordered by priority, come after the
      // smells in the holder.
      PaintCodeSmellsInView(view, holder);
      PaintCodeIssuesInView(view, holder);
    }
  }
}
