/*
 * Base for margin adornments that take mouse input and answer issue-manager queries with neutral
 * defaults. Every mouse handler is empty, the mouse position is always OutsideTextView, the
 * rectangles are empty and the scroll-bar width is zero, so subclasses override only what they
 * use. Two members do real work on the shared painters: InitSolutionPainter stores the file and
 * project names under the mouse on SolutionPainter, and RepaintSolutionIssuesRect repaints the
 * solution issues for TextView.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_CodeIssueUI
{
    public abstract class IssuesAdornmentBase : VisualObjectAdornment, IMouseSensitive, ICodeIssueManager
    {
        /// <summary>
        /// Stored by SetTextView; until it is set, TextView returns the active view.
        /// </summary>
        private DevExpress.CodeRush.Core.TextView _TextView;

        public IssuesAdornmentBase(string feature, IElementFrame binding) : base(feature, binding)
        {
        }

        internal void SetTextView(DevExpress.CodeRush.Core.TextView view)
        {
            _TextView = view;
        }

        #region IMouseSensitive Members

        public virtual Cursor Cursor { get { return Cursor.Custom; } }
        public event CursorEventHandler CursorGetter;
        public event CursorEventHandler CursorSetter;
        public event EditorMouseEventHandler MouseDoubleClick;
        public event EditorMouseEventHandler MouseDown;
        public event EditorMouseEventHandler MouseEnter;
        public event EditorMouseEventHandler MouseLeave;
        public event EditorMouseEventHandler MouseMove;
        public event EditorMouseEventHandler MouseUp;

        public virtual void OnDoubleClick(EditorMouseEventArgs ea)
        {
        }

        public virtual void OnMouseDown(EditorMouseEventArgs ea)
        {
        }

        public virtual void OnMouseEnter(EditorMouseEventArgs ea)
        {
        }

        public virtual void OnMouseLeave(EditorMouseEventArgs ea)
        {
        }

        public virtual void OnMouseMove(EditorMouseEventArgs ea)
        {
        }

        public virtual void OnMouseUp(EditorMouseEventArgs ea)
        {
        }
        #endregion

        #region ICodeIssueManager Members

        /// <summary>
        /// Both overloads ignore any point and report that the mouse is outside the text view.
        /// </summary>
        public virtual MousePosition GetMousePosition()
        {
            return MousePosition.OutsideTextView;
        }

        public virtual MousePosition GetMousePosition(System.Drawing.Point p)
        {
            return MousePosition.OutsideTextView;
        }

        public virtual void RepaintSolutionIssuesRect()
        {
            WpfSolutionPainter.PaintIssues(TextView);
        }

        /// <summary>
        /// A null element leaves both names unchanged. A file without a project updates only the
        /// file name, so the previous project name remains.
        /// </summary>
        public virtual void InitSolutionPainter(DevExpress.CodeRush.StructuralParser.SourceFile newElement)
        {
            if (newElement == null)
                return;

            SolutionPainter.FileNameUnderMouse = newElement.Name;

            if (newElement.Project != null)
                SolutionPainter.ProjectNameUnderMouse = newElement.Project.Name;
        }

        public virtual void JumpTo(CodeIssue issue)
        {
        }

        public virtual int ScrollBarWidth { get { return 0; } }
        public virtual Rectangle DocumentIssuesRect { get { return Rectangle.Empty; } }
        public virtual Rectangle SolutionIssuesRect { get { return Rectangle.Empty; } }

        /// <summary>
        /// Virtual, so a subclass can replace this; DocumentSummaryAdornment does and reads its own
        /// field instead of _TextView.
        /// </summary>
        public virtual DevExpress.CodeRush.Core.TextView TextView
        {
            get
            {
                if (_TextView == null)
                    return CodeRush.TextViews.Active;
                else
                    return _TextView;
            }
        }

        #endregion

    }
}
