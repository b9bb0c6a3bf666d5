/*
 * Draws one file, or a group of files, as a small coloured block whose colour comes from the code
 * issue type of the file that SolutionPainter.GetWorstFile picks. Both public Paint overloads wrap
 * the single file in a list and go through PaintSection, so a lone file and a group take the same
 * path. PaintSection takes the colour from GetSectionColor and the state from
 * GetSectionStateOffset, then calls DrawImage. DrawImage draws either a framed "selected" block or
 * layered gradient strips. The state depends on whether the IDE is active, on
 * WpfProjectPainter.ActiveFileName, and on the file and project names SolutionPainter records as
 * under the mouse.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
    internal class FlatWpfFilePainter {
        public const double FileHeight = 4;

        #region Methods (13)
    
        /// <summary>
        /// Maps an issue type to a start/end colour pair. Types with no case keep the grey default,
        /// and Prohibited and Dependency set that same grey. PaintSection uses only endColor.
        /// </summary>
        private void GetIssueColor(CodeIssueType issueType, out Color startColor, out Color endColor) {
            startColor = Color.FromRgb(222, 222, 222);
            endColor = Color.FromRgb(152, 152, 152);
            switch (issueType) {
                case CodeIssueType.Prohibited:
                    startColor = Color.FromRgb(222, 222, 222);
                    endColor = Color.FromRgb(152, 152, 152);
                    break;
                case CodeIssueType.Dependency:
                    startColor = Color.FromRgb(222, 222, 222);
                    endColor = Color.FromRgb(152, 152, 152);
                    break;
                case CodeIssueType.Hint:
                    startColor = Color.FromRgb(124, 152, 254);
                    endColor = Color.FromRgb(57, 102, 255);
                    break;
                case CodeIssueType.StyleWarning:
                    startColor = Color.FromRgb(255, 180, 3);
                    endColor = Color.FromRgb(174, 122, 0);
                    break;
                case CodeIssueType.Error:
                    startColor = Color.FromRgb(246, 42, 46);
                    endColor = Color.FromRgb(235, 0, 0);
                    break;
                case CodeIssueType.Warning:
                    startColor = Color.FromRgb(150, 0, 218);
                    endColor = Color.FromRgb(172, 0, 8);
                    break;
            }
        }

        /// <summary>
        /// Looks up the file's issue type through SolutionPainter and turns it into colours.
        /// </summary>
        private void GetFileColor(File file, out Color start, out Color end) {
            CodeIssueType issueType = SolutionPainter.GetCodeIssueType(file);
            GetIssueColor(issueType, out start, out end);
        } 

        /// <summary>
        /// A group takes its colour from the single file GetWorstFile returns, so one file decides
        /// the colour of the whole section.
        /// </summary>
        private void GetSectionColor(IEnumerable<File> files, out Color start, out Color end) {
            File file = SolutionPainter.GetWorstFile(files);
            GetFileColor(file, out start, out end);
        } 

        /// <summary>
        /// The file name and the project name must both match the names recorded under the mouse,
        /// so same-named files in other projects are not highlighted. It returns false for a null
        /// file, a file with no source file or project, or an empty project name under the mouse.
        /// </summary>
        private bool MouseOverFile(File file) {
            return file != null && file.FileName == SolutionPainter.FileNameUnderMouse && file.SourceFile != null && file.SourceFile.Project != null && !CodeRush.StrUtil.IsNullOrEmpty(SolutionPainter.ProjectNameUnderMouse) && file.SourceFile.Project.Name == SolutionPainter.ProjectNameUnderMouse;
        } 

        /// <summary>
        /// The checks run in priority order: an inactive IDE gives Inactive whatever the file is,
        /// and the active file wins over mouse-over.
        /// </summary>
        private MouseState GetFileStateOffset(File file) {
            if (!CodeRush.IDE.IsActive)
                return MouseState.Inactive;
            if (file.FileName == WpfProjectPainter.ActiveFileName)
                return MouseState.Active;
            if (MouseOverFile(file))
                return MouseState.MouseOver;
            return MouseState.Inactive;
        }

        /// <summary>
        /// Applies the same checks file by file and returns at the first file that matches either
        /// one. For example, if the first file is under the mouse and the second is active, the
        /// result is MouseOver. A null list or an inactive IDE gives Inactive.
        /// </summary>
        private MouseState GetSectionStateOffset(IEnumerable<File> files) {
            if (files == null || !CodeRush.IDE.IsActive)
                return MouseState.Inactive;
            foreach (File file in files) {
                if (file.FileName == WpfProjectPainter.ActiveFileName)
                    return MouseState.Active;
                if (MouseOverFile(file))
                    return MouseState.MouseOver;
            }
            return MouseState.Inactive;
        }

        /// <summary>
        /// Shrinks the rectangle by the offsets on every side, since Inflate takes negative values.
        /// It then clamps width and height to at least 0.5 so that a tiny block still draws.
        /// Color.Zero means nothing is drawn.
        /// </summary>
        private void DrawInnerRect(IDrawingSurface context, Rect rect, double offsetX, double offsetY, Color color) {
            if (color == Color.Zero)
                return;
            rect.Inflate(-offsetX, -offsetY);
            if (rect.Width < 0.5)
                rect.Width = 0.5;
            if (rect.Height < 0.5)
                rect.Height = 0.5;
            context.DrawRectangle(color, color, rect);
            // Paints the right edge in the same colour as the fill.
            context.DrawLine(color, rect.TopRight, rect.BottomRight);
        }

        /// <summary>
        /// Draws a two-tone strip. The whole rectangle is filled with the blend at proportion +
        /// gradientStep, capped at 80, and a narrower rectangle on top gets the blend at
        /// proportion. With proportion 47 and step 25, the outer blend is 72 and the inner one is
        /// 47. An empty rectangle draws nothing.
        /// </summary>
        private void DrawGradientRect(IDrawingSurface context, Rect rect, System.Drawing.Color fromColor, System.Drawing.Color toColor, byte proportion, byte gradientStep) {
            if (rect.Height == 0 || rect.Width == 0)
                return;
            int i = proportion + gradientStep;
            if (i > 80)
                i = 80;
            Color ColorDot = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(fromColor, toColor, (byte)i));
            context.DrawRectangle(ColorDot, ColorDot, rect);
            context.DrawLine(ColorDot, rect.TopRight, rect.BottomRight);
            // The width is trimmed on the right and then, after a shift of one pixel, trimmed
            // again. For width 10 the inner rectangle covers offsets 1 to 9, which leaves one
            // outer column on each side when the width is above 2.
            if (rect.Width > 1)
                rect.Width = rect.Width - 1;
            if (rect.Width > 1)
            {
                rect = rect.Offset(1, 0);
                rect.Width = rect.Width - 1;
            }
            ColorDot = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(fromColor, toColor, proportion));
            context.DrawRectangle(ColorDot, ColorDot, rect);
            context.DrawLine(ColorDot, rect.TopRight, rect.BottomRight);
        }

        private void DrawImage(IDrawingSurface context, Rect drawRect, Color color, bool selected) {
            System.Drawing.Color backColor = CodeRush.VSSettings.IndicatorMargin.BackgroundColor;
            // The width and height are reduced by one before drawing, so the block stays one pixel
            // smaller than the slot it is given.
            drawRect.Width--;
            drawRect.Height--;
            // Selected state: a solid frame in the issue colour, with an inset of one pixel filled
            // with a 25 blend between the margin background and that colour.
            if (selected)
            {
				DrawInnerRect(context, drawRect, 0, 0, color);
				DrawInnerRect(context, drawRect, 1, 1,  (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(backColor,System.Drawing.Color.FromArgb((int)color.A,(int)color.R,(int)color.G,(int)color.B),25)));
                return;
            }
            // Unselected state: three gradient strips are layered. For a height of 4 after the
            // decrement, the first covers rows 0 to 3, the second rows 0 to 2, and the third,
            // shifted down one, rows 1 to 2.
            DrawGradientRect(context, drawRect, backColor,  System.Drawing.Color.FromArgb((int)color.A,(int)color.R,(int)color.G,(int)color.B), 000, 35);
            if (drawRect.Height > 1)
            {
                drawRect.Height = drawRect.Height - 1;
                DrawGradientRect(context, drawRect, backColor,  System.Drawing.Color.FromArgb((int)color.A,(int)color.R,(int)color.G,(int)color.B), 47, 25);
            }
            if (drawRect.Height > 1)
            {
                drawRect = drawRect.Offset(0, 1);
                drawRect.Height = drawRect.Height - 1;
                DrawGradientRect(context, drawRect, backColor,  System.Drawing.Color.FromArgb((int)color.A,(int)color.R,(int)color.G,(int)color.B), 20, 30);
            }
        } 

        public void Paint(IDrawingSurface context, Rect fileRect, File file) {
            Paint(context, fileRect, file, false);
        } 

        /// <summary>
        /// The scale flag is passed to PaintSection with the one-element list.
        /// </summary>
        public void Paint(IDrawingSurface context, Rect drawRect, File file, bool scale) {
            List<File> files = new List<File>();
            files.Add(file);
            PaintSection(context, drawRect, files as IEnumerable<File>, scale);
        } 

        public void PaintSection(IDrawingSurface context, Rect drawRect, IEnumerable<File> files) {
            PaintSection(context, drawRect, files, false);
        } 

        /// <summary>
        /// A null context or null list returns without drawing. The Inactive state gets the
        /// gradient look, while Active and MouseOver get the framed selected look.
        /// </summary>
        private void PaintSection(IDrawingSurface context, Rect drawRect, IEnumerable<File> files, bool scale) {
            if (context == null || files == null)
                return;
            Color start, end;
            GetSectionColor(files, out start, out end);
            if (GetSectionStateOffset(files) == MouseState.Inactive)
                DrawImage(context, drawRect, end, false);
            else
                DrawImage(context, drawRect, end, true);
        } 
        #endregion Methods 
    }
}
