/*
 * Draws one file or one code issue as a small coloured cell cut from sprite sheets held by
 * SolutionPainter. The public Paint overloads choose a sheet and a source cell, then hand both to
 * DrawImage. The cell's column comes from the file's state (active, under the mouse, other) or
 * from a given MouseState. Its row comes from the worst cached issue type. Cells up to five pixels
 * wide are stretched directly, while wider ones keep their two-pixel ends and stretch the middle
 * column, at double height when scaled for the zoom window. Files listed in a visible
 * FileZoomWindow that are neither active nor under the mouse are drawn with a shared light-blue
 * bitmap instead.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
    class FilePainter {
        /// <summary>
        /// Height in pixels of one sheet row and of an unscaled file cell; scaled drawing doubles
        /// it.
        /// </summary>
        public const int FileHeight = 5;
        /// <summary>
        /// Shared by every FilePainter; only the file Paint overload creates or grows it.
        /// </summary>
        public static Bitmap HighlightImage;
        /// <summary>
        /// Maps an issue type to its sheet row; GetImage multiplies it by FileHeight, so Error at
        /// row 2 starts at y = 10. None, Unknown and any unlisted value share row 0.
        /// </summary>
        int GeIssueTypeOffset(CodeIssueType issueType) {
            switch(issueType) {
                case CodeIssueType.None:
                    return 0;
                case CodeIssueType.Unknown:
                    return 0;
                case CodeIssueType.Hint:
                    return 1;
                case CodeIssueType.Warning:
                    return 3;
                case CodeIssueType.HighlightedWarning:
                    return 4;
                case CodeIssueType.Success:
                    return 5;
                case CodeIssueType.Error:
                    return 2;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns None when the file is null or the issue cache holds nothing for its source file.
        /// Otherwise it also stores the worst type on the file, so later reads of IssueType see the
        /// value last painted.
        /// </summary>
        CodeIssueType GetCodeIssueType(File file) {
            if(file == null)
                return CodeIssueType.None;
            SourceFile sourceFile = file.SourceFile;
            if(!CodeRush.Issues.HasCachedCodeIssues(sourceFile))
                return CodeIssueType.None;
            CodeIssueType worstType = CodeRush.Issues.GetWorst(sourceFile);
            file.IssueType = worstType;
            return file.IssueType;
        }

        int GetFileIssueTypeOffset(File file) {
            CodeIssueType issueType = GetCodeIssueType(file);
            return GeIssueTypeOffset(issueType);
        }

        /// <summary>
        /// Chooses the sheet column: 0 for the active file, 1 for the file under the mouse, 2
        /// otherwise. While the IDE itself is not active every file gets column 2, so none looks
        /// selected.
        /// </summary>
        int GetFileStateOffset(File file) {
            if(!CodeRush.IDE.IsActive)
                return 2;
            if(file.IsActive)
                return 0;
            if(MouseOverFile(file))
                return 1;
            return 2;
        }
        /// <summary>
        /// Width is clamped to 2–5 pixels, which picks one of four sheets and makes the cell width
        /// match that sheet's column width. Example: width 12, state 1 and issue row 3 clamp to 5
        /// and give source rectangle (5, 15, 5, 5) on the five-pixel sheet.
        /// </summary>
        Bitmap GetImage(int imageWidth, int stateOffset, int issueTypeOffset, out Rectangle srcRect) {
            if(imageWidth < 2)
                imageWidth = 2;
            if(imageWidth > 5)
                imageWidth = 5;
            srcRect = new Rectangle(imageWidth * stateOffset, FilePainter.FileHeight * issueTypeOffset, imageWidth, FilePainter.FileHeight);
            switch(imageWidth) {
                case 2:
                    return SolutionPainter.FileImage2px;
                case 3:
                    return SolutionPainter.FileImage3px;
                case 4:
                    return SolutionPainter.FileImage4px;
                case 5:
                default:
                    return SolutionPainter.FileImage5px;
            }
        }
        /// <summary>
        /// The MouseState value is used as the column index as it stands, with no mapping.
        /// </summary>
        Bitmap GetIssueImage(int imageWidth, MouseState state, CodeIssueType issueType, out Rectangle srcRect) {
            int issueTypeOffset = GeIssueTypeOffset(issueType);
            return GetImage(imageWidth, (int)state, issueTypeOffset, out srcRect);
        }
        Bitmap GetFileImage(File file, int fileRectWidth, out Rectangle srcRect) {
            int stateOffset = GetFileStateOffset(file);
            int issueTypeOffset = GetFileIssueTypeOffset(file);
            return GetImage(fileRectWidth, stateOffset, issueTypeOffset, out srcRect);
        }
        /// <summary>
        /// Draws a cell wider than its source: the two left and two right source columns are copied
        /// at their own size, and the gap between them is filled one line per row with the colour
        /// of source column 2. The source cell is five pixels wide here, because GetImage clamps
        /// any width over 5 to 5.
        /// </summary>
        void DrawWideImage(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle imageSrcRect) {
            Rectangle destRect = drawRect;
            destRect.Width = 2;
            Rectangle srcRect = imageSrcRect;
            srcRect.Width = 2;
            graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

            destRect = drawRect;
            destRect.X = destRect.X + destRect.Width - 2;
            destRect.Width = 2;
            srcRect = imageSrcRect;
            srcRect.X = srcRect.X + srcRect.Width - 2;
            srcRect.Width = 2;
            graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

            int xOffset = drawRect.X + 2;
            // Last x of the middle fill; the right end cap starts one pixel after it.
            int imageXOffset = drawRect.X + drawRect.Width - 2 - 1;
            int yOffset = drawRect.Y;

            for(int i = 0; i < FileHeight; i++) {
                Color color = image.GetPixel(imageSrcRect.X + 2, imageSrcRect.Y + i);
                using(Pen pen = new Pen(color)) {
                    Point from = new Point(xOffset, yOffset + i);
                    Point to = new Point(imageXOffset, yOffset + i);
                    graphics.DrawLine(pen, from, to);
                }
            }
        }
        /// <summary>
        /// Same split as DrawWideImage at twice the height: each source pixel of the two end
        /// columns becomes a 2×2 block, and each row of the middle column becomes a band two pixels
        /// high. For a 41-pixel cell the left blocks cover x 0–3, the right ones x 37–40 and the
        /// middle x 4–36.
        /// </summary>
        void DrawWideImageScaled(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle imageSrcRect) {
            int xOffset = imageSrcRect.X;
            int yOffset = imageSrcRect.Y;

            int destXOffset = drawRect.X;
            int destYOffset = drawRect.Y;
            int rectWidth = drawRect.Width;

            // Reads the whole 5×5 source cell once, indexed [column, row], so the drawing loops
            // below need no further GetPixel calls.
            Color[,] colors = new Color[FilePainter.FileHeight, FilePainter.FileHeight];
            for(int x = 0; x < FilePainter.FileHeight; x++) {
                for(int y = 0; y < FilePainter.FileHeight; y++) {
                    colors[x, y] = image.GetPixel(xOffset + x, yOffset + y);
                }
            }

            for(int x = 0; x < 2; x++) {
                for(int y = 0; y < FilePainter.FileHeight; y++) {
                    Rectangle rect = new Rectangle(destXOffset + x * 2, destYOffset + y * 2, 2, 2);
                    using(Brush brush = new SolidBrush(colors[x, y])) {
                        graphics.FillRectangle(brush, rect);
                    }
                }
            }

            // Source columns 3 and 4 land in the last four destination pixels; x - 3 restarts the
            // block count at 0.
            for(int x = 3; x < FilePainter.FileHeight; x++) {
                for(int y = 0; y < FilePainter.FileHeight; y++) {
                    Rectangle rect = new Rectangle(destXOffset + rectWidth - 4 + (x - 3) * 2, destYOffset + y * 2, 2, 2);
                    using(Brush brush = new SolidBrush(colors[x, y])) {
                        graphics.FillRectangle(brush, rect);
                    }
                }
            }
            for(int y = 0; y < FilePainter.FileHeight; y++) {
                Rectangle rect = new Rectangle(destXOffset + 4, destYOffset + y * 2, rectWidth - 8, 2);
                using(Brush brush = new SolidBrush(colors[2, y])) {
                    graphics.FillRectangle(brush, rect);
                }
            }
        }
        /// <summary>
        /// Cells no wider than FileHeight go straight to DrawImage, which stretches the source cell
        /// to the rectangle; wider ones are split so the end caps keep their shape.
        /// </summary>
        void DrawImage(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle sourceRect, bool scale) {
            if(drawRect.Width <= FilePainter.FileHeight) {
                graphics.DrawImage(image, drawRect, sourceRect, GraphicsUnit.Pixel);
                return;
            }
            if(scale)
                DrawWideImageScaled(graphics, image, drawRect, sourceRect);
            else
                DrawWideImage(graphics, image, drawRect, sourceRect);
        }
        /// <summary>
        /// True only when both the file name and a non-empty project name match the values
        /// SolutionPainter holds for the mouse; a file without a source file or project never
        /// matches.
        /// </summary>
        bool MouseOverFile(File file) {
            return file != null && (
                file.FileName == SolutionPainter.FileNameUnderMouse && (
                    file.SourceFile != null && file.SourceFile.Project != null && !CodeRush.StrUtil.IsNullOrEmpty(SolutionPainter.ProjectNameUnderMouse) && (
                        file.SourceFile.Project.Name == SolutionPainter.ProjectNameUnderMouse
                    )
                )
            );
        }

        public void Paint(Graphics graphics, Rectangle fileRect, File file) {
            Paint(graphics, fileRect, file, false);
        }
        /// <summary>
        /// Returns without drawing for a null graphics or file. The light-blue swap is skipped when
        /// scale is set, so cells drawn by the zoom window itself keep their issue colours. The
        /// swap keeps imageSrcRect, which stays in range because HighlightImage is at least as
        /// large as the sheet.
        /// </summary>
        public void Paint(Graphics graphics, Rectangle drawRect, File file, bool scale) {
            if(graphics == null || file == null)
                return;

            Rectangle imageSrcRect;
            int fileWidth = drawRect.Width;
            Bitmap image = GetFileImage(file, fileWidth, out imageSrcRect);
            if(!scale && FileZoomWindow.IsActive && FileZoomWindow.Instance != null) {
                List<File> files = FileZoomWindow.Instance.Files;
                if(files != null && files.Count > 0) {
                    if(files.Contains(file) && !file.IsActive && !MouseOverFile(file)) {
                        // The tint bitmap is made from the first image that needs it and then
                        // shared. It is made again when a larger sheet needs it. Every pixel is light
                        // blue, so any source cell gives the same colour.
                        if(HighlightImage == null || HighlightImage.Width < image.Width || HighlightImage.Height < image.Height) {
                            if(HighlightImage != null)
                                HighlightImage.Dispose();
                            HighlightImage = image.Clone() as Bitmap;
                            using(Graphics hg = Graphics.FromImage(HighlightImage)) {
                                hg.Clear(Color.LightBlue);
                            }
                        }
                        image = HighlightImage;
                    }
                }
            }
            DrawImage(graphics, image, drawRect, imageSrcRect, scale);
        }
        /// <summary>
        /// Draws one issue at the given mouse state, never tinted and never scaled.
        /// </summary>
        public void Paint(Graphics graphics, Rectangle drawRect, CodeIssue issue, MouseState state) {
            if(graphics == null || issue == null)
                return;

            Rectangle imageSrcRect;
            int fileWidth = drawRect.Width;
            Bitmap image = GetIssueImage(fileWidth, state, issue.Type, out imageSrcRect);
            DrawImage(graphics, image, drawRect, imageSrcRect, false);
        }
    }
}
