/*
 * Declares what a code issue manager exposes for one text view: rectangles for document-wide and
 * solution-wide issue marks, the scroll bar width, jumping to an issue, and mapping the mouse,
 * either where it is now or at a given point, to a MousePosition region.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing;

namespace CR_CodeIssueUI
{
    public interface ICodeIssueManager
    {
        TextView TextView { get; }
        Rectangle DocumentIssuesRect { get; }
        Rectangle SolutionIssuesRect { get; }
        int ScrollBarWidth { get; }

        void JumpTo(CodeIssue issue);
        void InitSolutionPainter(SourceFile newElement);
        void RepaintSolutionIssuesRect();
        MousePosition GetMousePosition();
        MousePosition GetMousePosition(Point p);
    }
}
