/*
 * Draws one file's marker in the code-issue strip by cutting a tile from a sprite sheet and
 * drawing it into the target rectangle. Paint asks GetFileImage for the sheet and source
 * rectangle. The column comes from the file's state (active, under the mouse, or neither) and the
 * row from the worst cached issue type of its source file. DrawImage draws narrow targets straight
 * from a cropped tile. It widens larger ones either by keeping the tile's edges and stretching its
 * middle, or by scaling each tile pixel to a two-by-two block.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace CR_CodeIssueUI
{
  class WpfFilePainter
  {
    /// <summary>
    /// Height in pixels of one tile row; GetImage multiplies it by the issue-type offset to find
    /// the row.
    /// </summary>
    public const double FileHeight = 5;
    public static Image HighlightImage = null;

    /// <summary>
    /// Maps an issue type to its tile row; Hint, None and any unlisted value all fall back to row
    /// 0.
    /// </summary>
    int GeIssueTypeOffset(CodeIssueType issueType)
    {
      switch (issueType)
      {
        case CodeIssueType.Hint:
        case CodeIssueType.None:
          return 0;
        case CodeIssueType.Unknown:
          return 1;
        case CodeIssueType.Message:
          return 3;
        case CodeIssueType.Remark:
          return 4;
        case CodeIssueType.Warning:
          return 2;
        case CodeIssueType.Error:
          return 5;
      }
      return 0;
    }

    /// <summary>
    /// An unanalysed file (issues not cached) is drawn like a clean one; otherwise the worst issue
    /// is also stored in file.IssueType as a side effect.
    /// </summary>
    CodeIssueType GetCodeIssueType(File file)
    {
      if (file == null)
        return CodeIssueType.None;

      SourceFile sourceFile = file.SourceFile;
      if (!CodeRush.Issues.HasCachedCodeIssues(sourceFile))
        return CodeIssueType.None;

      file.IssueType = CodeRush.Issues.GetWorst(sourceFile);
      return file.IssueType;
    }
    int GetFileIssueTypeOffset(File file)
    {
      CodeIssueType issueType = GetCodeIssueType(file);
      return GeIssueTypeOffset(issueType);
    }

    /// <summary>
    /// Column 0 is the active file, 1 the file under the mouse, 2 anything else; while the IDE is
    /// inactive every file uses column 2, so neither highlight shows.
    /// </summary>
    int GetFileStateOffset(File file)
    {
      if (!CodeRush.IDE.IsActive)
        return 2;
      if (file.FileName == WpfProjectPainter.ActiveFileName)
        return 0;
      if (MouseOverFile(file))
        return 1;
      return 2;
    }

    /// <summary>
    /// The width is clamped to 2..5 because only those sheets exist, and it is also the column
    /// stride. Example: width 3, state 1, row 5 gives srcRect (3, 25, 3, 5) in the 3-pixel sheet; a
    /// width of 9 is treated as 5.
    /// </summary>
    private Image GetImage(int imageWidth, int stateOffset, int issueTypeOffset, out Rect srcRect)
    {
      if (imageWidth < 2)
        imageWidth = 2;
      if (imageWidth > 5)
        imageWidth = 5;
      srcRect = new Rect(imageWidth * stateOffset, FileHeight * issueTypeOffset, imageWidth, FileHeight);
      switch (imageWidth)
      {
        case 2:
          return WpfSolutionPainter.PlFileImage2px;
        case 3:
          return WpfSolutionPainter.PlFileImage3px;
        case 4:
          return WpfSolutionPainter.PlFileImage4px;
        default:
          return WpfSolutionPainter.PlFileImage5px;
      }
    }
    /// <summary>
    /// The numeric value of the MouseState is used directly as the sheet column.
    /// </summary>
    Image GetIssueImage(int imageWidth, MouseState state, CodeIssueType issueType, out Rect srcRect)
    {
      int issueTypeOffset = GeIssueTypeOffset(issueType);
      return GetImage(imageWidth, (int) state, issueTypeOffset, out srcRect);
    }

    Image GetFileImage(File file, int fileRectWidth, out Rect srcRect)
    {
      int stateOffset = GetFileStateOffset(file);
      int issueTypeOffset = GetFileIssueTypeOffset(file);
      return GetImage(fileRectWidth, stateOffset, issueTypeOffset, out srcRect);
    }

    /// <summary>
    /// Draws the left and right two-pixel strips from crops. Each of the FileHeight rows between
    /// them is a horizontal line in the colour of the tile's third column at that row, ending at X
    /// + Width - 3, one pixel left of the right strip.
    /// </summary>
    private void DrawWideImage(IDrawingSurface context, Image image, Rect drawRect, Rect imageSrcRect)
    {
      Rect drawRectSide = drawRect;
      drawRectSide.Width = 2;
      Rect srcRectSide = imageSrcRect;
      srcRectSide.Width = 2;
      DrawCropedImage(context, image, drawRectSide, srcRectSide);
      drawRectSide = drawRect;
      drawRectSide.X += drawRectSide.Width - 2;
      drawRectSide.Width = 2;
      srcRectSide = imageSrcRect;
      srcRectSide.X += srcRectSide.Width - 2;
      srcRectSide.Width = 2;
      DrawCropedImage(context, image, drawRectSide, srcRectSide);

      double x = drawRect.X + 2;
      double x2 = drawRect.X + drawRect.Width - 2 - 1;
      double y = drawRect.Y;
      for (int i = 0; i < FileHeight; i++)
      {
        var img = image.GetSpecificImage<System.Drawing.Bitmap>() as System.Drawing.Bitmap;
        // Without a GDI bitmap no middle lines are drawn, leaving only the two edge strips.
        if (img == null)
          break;
        
        Color pl = Color.ConvertFrom(img.GetPixel((int)imageSrcRect.X + 2, (int)imageSrcRect.Y + i));
        Point pX = new Point(x, y + i);
        Point pX2 = new Point(x2, y + i);
        context.DrawLine(pl, pX, pX2);
      }
    }
    /// <summary>
    /// Cropped images are keyed by source rect, and the sheet image each was cut from is kept
    /// alongside so a rect taken from another sheet is cropped again.
    /// </summary>
    private System.Collections.Generic.Dictionary<Rect, Image> _CroppedImagesHash = new System.Collections.Generic.Dictionary<Rect, Image>();
    private System.Collections.Generic.Dictionary<Rect, Image> _CroppedImagesSource = new System.Collections.Generic.Dictionary<Rect, Image>();
    /// <summary>
    /// A crop of the same rectangle from a different sheet overwrites both entries, so alternating
    /// sheets crop again each time. A null crop is stored too and makes the call draw nothing.
    /// </summary>
    private void DrawCropedImage(IDrawingSurface context, Image image, Rect drawRect, Rect srcRect)
    {
      Image croppedImage;
      if(_CroppedImagesHash.ContainsKey(srcRect) && object.ReferenceEquals(_CroppedImagesSource[srcRect], image))
        croppedImage = _CroppedImagesHash[srcRect];
      else
      {
        croppedImage = context.GetCroppedImage(image, srcRect);
        _CroppedImagesHash[srcRect] = croppedImage;
        _CroppedImagesSource[srcRect] = image;
      }
      if (croppedImage == null)
        return;
      context.DrawImage(croppedImage, drawRect);
    }
    /// <summary>
    /// Reads the tile's 5x5 pixels and draws them as two-pixel blocks, giving a 10-pixel-tall
    /// result. Columns 0-1 go at the left, columns 3-4 at the right edge, and column 2 is stretched
    /// between them. Example: a 20-wide target gets left blocks at X..X+4, a middle band X+4..X+16
    /// and right blocks X+16..X+20.
    /// </summary>
    private void DrawWideImageScaled(IDrawingSurface context, Image image, Rect drawRect, Rect imageSrcRect)
    {
      double x = imageSrcRect.X;
      double y = imageSrcRect.Y;
      double drawPointX = drawRect.X;
      double drawPointY = drawRect.Y;
      double drawPointXDst = drawRect.Width;
      
      var img = image.GetSpecificImage<System.Drawing.Bitmap>() as System.Drawing.Bitmap;
      if (img == null)
        return;
      Color[,] colors = new Color[5, 5];
      for (int ix = 0; ix < 5; ix++)
        for (int iy = 0; iy < 5; iy++)
        {
          colors[ix, iy] = Color.ConvertFrom(img.GetPixel((int) x + ix, (int) y + iy));
        }
      for (int ir = 0; ir < 2; ir++)
        for (int iy = 0; iy < 5; iy++)
        {
          Rect drawRect1 = new Rect(drawPointX + ir*2, drawPointY + iy*2, 2, 2);
          context.DrawRectangle(new ColorProperty(colors[ir, iy]), null, drawRect1);
        }
      for (int ir = 3; ir < 5; ir++)
        for (int iy = 0; iy < 5; iy++)
        {
          Rect drawRect1 = new Rect(drawPointX + drawPointXDst - 4 + (ir - 3)*2, drawPointY + iy*2, 2, 2);
          context.DrawRectangle(new ColorProperty(colors[ir, iy]), null, drawRect1);
        }
      for (int iy = 0; iy < 5; iy++)
      {
        Rect drawRect1 = new Rect(drawPointX + 4, drawPointY + iy*2, drawPointXDst - 8, 2);
        context.DrawRectangle(new ColorProperty(colors[2, iy]), null, drawRect1);
      }
    }
    /// <summary>
    /// Targets up to five pixels wide are drawn straight from the crop; wider ones go to one of the
    /// two widening routines, chosen by scale.
    /// </summary>
    private void DrawImage(IDrawingSurface context, Image image, Rect drawRect, Rect sourceRect, bool scale)
    {
      if (drawRect.Width <= 5)
      {
        DrawCropedImage(context, image, drawRect, sourceRect);
        return;
      }

      if (scale)
        DrawWideImageScaled(context, image, drawRect, sourceRect);
      else
        DrawWideImage(context, image, drawRect, sourceRect);
    }
    
    /// <summary>
    /// True only when both the file name and its project name match what SolutionPainter records
    /// under the mouse, and that project name is not empty.
    /// </summary>
    bool MouseOverFile(File file)
    {
      return file != null && 
        file.FileName == SolutionPainter.FileNameUnderMouse && 
        file.SourceFile != null &&
        file.SourceFile.Project != null &&
        !CodeRush.StrUtil.IsNullOrEmpty(SolutionPainter.ProjectNameUnderMouse) &&
        file.SourceFile.Project.Name == SolutionPainter.ProjectNameUnderMouse;
    }

    public void Paint(IDrawingSurface context, Rect fileRect, File file)
    {
      Paint(context, fileRect, file, false);
    }
    public void Paint(IDrawingSurface context, Rect drawRect, File file, bool scale)
    {
      if (context == null || file == null)
        return;
      Rect srcRect;
      int fileRectWidth = (int)drawRect.Width;
      Image image = GetFileImage(file, fileRectWidth, out srcRect);
      // In the unscaled case, the zoom window may list this file while it is neither active nor
      // hovered. Then ClearImage recolours the sheet light blue and may replace image. This
      // happens only while HighlightImage is still null, and the result is kept there.
      if (!scale)
        if (FileZoomWindow.IsActive && FileZoomWindow.Instance != null)
        {
          var files = FileZoomWindow.Instance.Files;
          if (files != null && files.Count > 0)
            if (files.Contains(file))
              if (!file.IsActive && !MouseOverFile(file))
                if (HighlightImage == null)
                {
                  context.ClearImage(Colors.LightBlue, ref image);
                  HighlightImage = image;
                }
        }
      DrawImage(context, image, drawRect, srcRect, scale);
    }
  }
}
