/*
 * Handles the mouse over the solution issues strip and shows hints for the file or project under
 * it. OnMouseMove asks SolutionPainter which element lies at the point. When that element changes,
 * HandleSolutionElementChange stores it in _ActiveElement, and for files it also updates the
 * painter names and repaints. UpdateActiveElementHint then shows a hint at once, or, if one is
 * already open, restarts a 200 ms timer whose tick shows it. ShowHint chooses a zoom window or a
 * file hint for files and a project hint for projects, and CloseHint closes all three. Render
 * draws only a transparent rectangle.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;

using DevExpress.CodeRush.Core;

using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;


namespace CR_CodeIssueUI
{
    public class SolutionForegroundAdornment : IssuesAdornmentBase, IEditorHintContainer
    {
        private IComplexMarginPart _Margin;
        private Size _Size;
        /// <summary>
        /// Created lazily by the UpdateHintTimer property; going through that property attaches the
        /// Tick handler only once.
        /// </summary>
        private System.Windows.Forms.Timer _UpdateHintTimer;
        /// <summary>
        /// Element last found under the mouse. It is reset to null when the mouse leaves, and then
        /// ShowHint and the timer tick do nothing.
        /// </summary>
        private LanguageElement _ActiveElement;

        public SolutionForegroundAdornment(string feature, IElementFrame binding, IComplexMarginPart margin) : base(feature, binding)
        {
            _Margin = margin;
            int width = margin.Size.Width;
            int height = margin.Size.Height;
            _Size = new Size(width, height);
        }

        /// <summary>
        /// Returns without drawing when no surface is given.
        /// </summary>
        private void DrawForeground(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, Rectangle rect, Color borderColor, Color bgColor)
        {
            if (context == null)
                return;

            DevExpress.ZenmeRix.Platform.Drawing.Rect drawRect = (DevExpress.ZenmeRix.Platform.Drawing.Rect)PlatformEngine.Convert<Rectangle>(rect);
            DevExpress.ZenmeRix.Platform.Drawing.Color borderPColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<Color>(borderColor);
            DevExpress.ZenmeRix.Platform.Drawing.Color bgPColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<Color>(bgColor);

            context.DrawRectangle(bgPColor, borderPColor, drawRect);
        }
        /// <summary>
        /// Uses the active view rather than the TextView property, and does nothing when no view is
        /// active.
        /// </summary>
        private void RepaintSolutionIssues()
        {
            DevExpress.CodeRush.Core.TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            WpfSolutionPainter.PaintIssues(textView);
        }
        private void OpenProject(ProjectElement projectElement)
        {
        }
        /// <summary>
        /// Closes any open editor hint first, then activates the file by its SourceFile.Name.
        /// </summary>
        private void OpenFile(SourceFile sourceFile)
        {
            HideActiveElementHint();
            CodeRush.File.Activate(sourceFile.Name);
        }

        private void HideActiveElementHint()
        {
            CodeRush.Hints.CloseEditorHint();
        }

        /// <summary>
        /// Stopping before starting restarts the countdown on each change of element. So while a
        /// hint is open, moving quickly across several elements shows one hint, 200 ms after the
        /// last change. With no hint open, the hint is requested at once.
        /// </summary>
        private void UpdateActiveElementHint()
        {
            UpdateHintTimer.Stop();

            if (CodeRush.Hints.EditorHintIsActive)
                UpdateHintTimer.Start();
            else
                CodeRush.Hints.ShowEditorHint(this);
        }
        #region IEditorHintContainer

        bool IEditorHintContainer.HasDelayIntervalBeforeClose { get { return false; } }
        int IEditorHintContainer.DelayIntervalBeforeClose { get { return 100; } }
        bool IEditorHintContainer.ExtendAvailabilityBoundsToCursor { get { return true; } }
        #endregion

        private void HandleSolutionElementRightClick(LanguageElement element)
        {
            ProjectElement project = element as ProjectElement;
            if (project != null)
            {
            }
            else
            {
                SourceFile sourceFile = element as SourceFile;
                if (sourceFile != null)
                {
                }
            }
        }
        /// <summary>
        /// Projects go to OpenProject and files to OpenFile; any other element type is ignored.
        /// </summary>
        private void HandleSolutionElementActivate(LanguageElement element)
        {
            ProjectElement project = element as ProjectElement;
            if (project != null)
                OpenProject(project);
            else
            {
                SourceFile sourceFile = element as SourceFile;
                if (sourceFile != null)
                    OpenFile(sourceFile);
            }
        }
        /// <summary>
        /// For a file, the painter names are set and the issues repainted before the element is
        /// stored. Any other value, including the null from OnMouseLeave, is stored with no
        /// repaint.
        /// </summary>
        private void HandleSolutionElementChange(LanguageElement element)
        {
            SourceFile sourceFile = element as SourceFile;
            if (sourceFile != null)
            {
                InitSolutionPainter(sourceFile);
                RepaintSolutionIssues();
            }

            _ActiveElement = element;
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            if (context == null || geometry == null) return;
            DevExpress.ZenmeRix.Platform.Drawing.Rect drawRect = geometry.StartRect;

            Size size = _Size;
            Rectangle paintRectangle = new Rectangle((int)drawRect.Left, (int)drawRect.Top, size.Width, size.Height);

            // Both colours are transparent, so nothing visible is drawn over the strip.
            Color color = Color.Transparent;
            Color colr = Color.Transparent;

            DrawForeground(context, paintRectangle, colr, color);
        }

        /// <summary>
        /// A Windows Forms timer, so Tick is raised on the thread running the message loop. It is
        /// created disabled with a 200 ms interval, and it fires once per start because its tick
        /// handler stops it first.
        /// </summary>
        private Timer UpdateHintTimer
        {
            get
            {
                if (_UpdateHintTimer == null)
                {
                    _UpdateHintTimer = new Timer();
                    _UpdateHintTimer.Enabled = false;

                    _UpdateHintTimer.Interval = 200;
                    _UpdateHintTimer.Tick += new EventHandler(UpdateHintTimer_Tick);
                }

                return _UpdateHintTimer;
            }
        }

        public Size Size { get { return _Size; } }

        /// <summary>
        /// A hint is shown only if an element is still active, for example if the mouse has not
        /// left in the meantime. Exceptions are logged and not rethrown out of the timer callback.
        /// </summary>
        private void UpdateHintTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateHintTimer.Stop();

                if (_ActiveElement != null)
                    CodeRush.Hints.ShowEditorHint(this);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(ex);
            }
        }

        /// <summary>
        /// Non-null from ShowProjectHint until CloseProjectHint. GetBounds, HintIsActive and
        /// HintOpacity all treat its presence as an open project hint.
        /// </summary>
        private ProjectHint _ProjectHint;

        #region Mouse events

        /// <summary>
        /// Any press closes the hint first, even outside an element. A left press activates the
        /// element, a right press goes to the right-click handler, and other buttons only close the
        /// hint.
        /// </summary>
        public override void OnMouseDown(EditorMouseEventArgs ea)
        {
            HideActiveElementHint();

            // SolutionPainter looks elements up by System.Drawing client coordinates.
            Point p = ea.ClientPoint.ConvertTo<System.Drawing.Point>();
            LanguageElement element = SolutionPainter.GetElement(p.X, p.Y);

            if (element == null)
                return;

            if (ea.Button == MouseButtons.Left)
                HandleSolutionElementActivate(element);

            if (ea.Button == MouseButtons.Right)
                HandleSolutionElementRightClick(element);
        }

        /// <summary>
        /// Clears the file name under the mouse and the active element; the project name set by
        /// InitSolutionPainter stays as it was.
        /// </summary>
        public override void OnMouseLeave(EditorMouseEventArgs ea)
        {
            SolutionPainter.FileNameUnderMouse = null;
            HandleSolutionElementChange(null);
        }

        /// <summary>
        /// Points with no element leave _ActiveElement unchanged, so the last element stays current
        /// while the mouse crosses gaps. The change test compares references.
        /// </summary>
        public override void OnMouseMove(EditorMouseEventArgs ea)
        {
            Point p = ea.ClientPoint.ConvertTo<System.Drawing.Point>();
            LanguageElement element = SolutionPainter.GetElement(p.X, p.Y);

            if (element == null)
                return;

            if (_ActiveElement != element)
            {
                HandleSolutionElementChange(element);
                UpdateActiveElementHint();
            }
        }
        #endregion

        #region ICodeIssueManager members

        /// <summary>
        /// Corner is the margin's point (1,1) in screen coordinates, and the size is the margin
        /// size captured at construction.
        /// </summary>
        public override Rectangle SolutionIssuesRect
        {
            get
            {
                Point screenPoint = _Margin.ToScreenPoint(new Point(1, 1));
                Rectangle rect = new Rectangle(screenPoint, Size);
                return rect;
            }
        }

        #endregion

        #region IEditorHintContainer Members

        /// <summary>
        /// Bounds are chosen in this order: the zoom window, joined with the file hint when both
        /// are open; otherwise the file hint; otherwise the project hint; otherwise empty. For
        /// example, a zoom window at (0,0,100,50) and a file hint at (100,0,40,20) give
        /// (0,0,140,50).
        /// </summary>
        private Rectangle GetBounds()
        {
            if (FileZoomWindow.IsActive)
            {
                Rectangle rect = FileZoomWindow.HintBounds;
                if (FileHint.IsActive)
                    rect = Rectangle.Union(rect, FileHint.HintBounds);

                return rect;
            }
            else if (FileHint.IsActive)
                return FileHint.HintBounds;

            else if (_ProjectHint != null)
                return _ProjectHint.Bounds;

            return Rectangle.Empty;
        }

        /// <summary>
        /// Declines for a null file or when the zoom window is already open. The selection handler
        /// is subscribed only after a successful show, and CloseZoomWindow removes it; delegate
        /// equality by target and method lets the new delegate there match.
        /// </summary>
        private bool ShowFileZoomWindow(SourceFile file)
        {
            if (file == null || FileZoomWindow.IsActive)
                return false;

            bool shown = FileZoomWindow.ShowWindow(this, file, false);
            if (shown)
                FileZoomWindow.FileItemSelected += new EventHandler(FileZoomWindow_FileItemSelected);
            return shown;
        }
        private bool ShowFileHint(SourceFile file)
        {
            if (file == null || FileHint.IsActive)
                return false;

            // With the zoom window open, the file hint is placed at the cursor's X and the zoom
            // window's Y; otherwise Point.Empty is passed.
            Point location = FileZoomWindow.IsActive ? new Point(System.Windows.Forms.Cursor.Position.X, FileZoomWindow.Position.Y) :
                                                        Point.Empty;
            FileHint.ShowHint(file, location);
            return FileHint.IsActive;
        }

        /// <summary>
        /// Only one project hint at a time: returns false while _ProjectHint is set. The field
        /// stays assigned even when IsActive is false, until CloseProjectHint clears it.
        /// </summary>
        private bool ShowProjectHint(DevExpress.CodeRush.Core.TextView view, ProjectElement project)
        {
            if (_ProjectHint != null)
                return false;

            _ProjectHint = new ProjectHint(project);
            _ProjectHint.ShowHint(view);
            return _ProjectHint.IsActive;
        }

        /// <summary>
        /// For a file, the zoom window is tried first and the file hint only if the zoom window was
        /// not shown; the issues are repainted either way. A project gets a project hint, and any
        /// other element returns false.
        /// </summary>
        public bool ShowHint()
        {
            bool result = false;
            LanguageElement element = _ActiveElement;
            if (element == null)
                return result;

            if (element is SourceFile)
            {
                SourceFile file = (SourceFile)element;
                result = ShowFileZoomWindow(file);
                if (!result)
                    result = ShowFileHint(file);

                WpfSolutionPainter.PaintIssues(TextView);
            }
            else if (element is ProjectElement)
                result = ShowProjectHint(TextView, (ProjectElement)element);

            return result;
        }

        /// <summary>
        /// Does nothing when the zoom window is not active; otherwise it unsubscribes before
        /// hiding. CloseHint passes true for closeIfActive.
        /// </summary>
        private void CloseZoomWindow(bool closeIfActive)
        {
            if (FileZoomWindow.IsActive)
            {
                FileZoomWindow.FileItemSelected -= new EventHandler(FileZoomWindow_FileItemSelected);
                FileZoomWindow.HideWindow(closeIfActive);
            }
        }

        /// <summary>
        /// When an item is picked in the zoom window, the file hint's bounds are added to the area
        /// where the editor hint stays available.
        /// </summary>
        private void FileZoomWindow_FileItemSelected(object sender, EventArgs e)
        {
            CodeRush.Hints.ExtendEditorHintAvailabilityBounds(FileHint.HintBounds);
        }

        private void CloseFileHint()
        {
            if (FileHint.IsActive)
                FileHint.HideHint();
        }
        private void CloseProjectHint()
        {
            if (_ProjectHint == null)
                return;

            _ProjectHint.Close();
            _ProjectHint = null;
        }

        /// <summary>
        /// Closes the zoom window, then the project hint, then the file hint. Each step checks its
        /// own state, so a call with nothing open does nothing.
        /// </summary>
        public void CloseHint()
        {
            CloseZoomWindow(true);
            CloseProjectHint();
            CloseFileHint();
        }

        public event EventHandler HintLocationChanged;

        /// <summary>
        /// True when the zoom window or the file hint is open, or a project hint object exists.
        /// </summary>
        public bool HintIsActive
        {
            get
            {
                return FileZoomWindow.IsActive || FileHint.IsActive ||
                    _ProjectHint != null;
            }
        }
        public Rectangle HintBounds
        {
            get
            {
                return HintIsActive ? GetBounds() : Rectangle.Empty;
            }
        }

        /// <summary>
        /// The target is the element under the mouse, so a change of element gives a different
        /// target.
        /// </summary>
        public object HintTarget { get { return _ActiveElement; } }

        /// <summary>
        /// The getter reads from the first open hint in the order project, zoom window, file hint.
        /// The setter applies the value to every open hint.
        /// </summary>
        public double HintOpacity
        {
            get
            {
                if (_ProjectHint != null)
                    return _ProjectHint.Opacity;
                else if (FileZoomWindow.IsActive)
                    return FileZoomWindow.HintOpacity;
                else if (FileHint.IsActive)
                    return FileHint.HintOpacity;

                return 0.0;
            }
            set
            {
                if (_ProjectHint != null)
                    _ProjectHint.Opacity = value;

                if (FileZoomWindow.IsActive)
                    FileZoomWindow.HintOpacity = value;

                if (FileHint.IsActive)
                    FileHint.HintOpacity = value;
            }
        }

        bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget { get { return false; } }
        Rectangle IEditorHintContainer.HintTargetBounds { get { return Rectangle.Empty; } }
        public bool CursorTrackingEnabled { get { return true; } }

        #endregion

    }
}
