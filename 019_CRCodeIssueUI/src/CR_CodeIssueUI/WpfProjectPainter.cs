/*
 * Paints one project's segment of the solution strip and maps mouse positions back to files. The
 * project fills a band that starts at StartingIndex file widths and spans NumFiles file widths.
 * Its files are grouped into sections at least six pixels wide, each drawn by a FlatWpfFilePainter
 * above the band. GetBoundsInfo supplies the section layout to both painting and hit testing.
 * While PaintFiles runs, the static ActiveFileName holds the IDE's active file for file painters
 * to read; it is reset to empty afterwards.
 */
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace CR_CodeIssueUI
{
  public class WpfProjectPainter : ProjectPainter
  {
    private static string _ActiveFileName;
    public WpfProjectPainter(int startingIndex, ProjectElement projectElement)
      : base(startingIndex, projectElement) { }

    /// <summary>
    /// Odd projects use the lighter fill and top line; the right edge line is the same for both.
    /// </summary>
    private void PaintProject(IDrawingSurface context, double fileWidth, bool isOdd)
    {
      Color cLightA = Color.FromArgb(199, 226, 249);
      Color cDarkA = Color.FromArgb(146, 195, 238);
      Color cLightB = Color.FromArgb(149, 199, 243);
      Color cDarkB = Color.FromArgb(102, 169, 228);
      Color borderLightB = Color.FromArgb(126, 183, 232);
      Color rectFillColor = cDarkA;
      Color unfocusedBorderColor = cDarkB;

      if (isOdd)
      {
        rectFillColor = cLightA;
        unfocusedBorderColor = cLightB;
      }
      Rect rect = GetProjectBounds(fileWidth);

      context.DrawRectangle(rectFillColor, rectFillColor, rect);
      context.DrawLine(unfocusedBorderColor, rect.TopLeft, rect.TopRight);
      context.DrawLine(borderLightB, rect.TopRight, rect.BottomRight);
    }

    /// <summary>
    /// The band sits at y 6 with height 4, below the file sections at 0..4, and its width is
    /// rounded up to whole pixels.
    /// </summary>
    Rect GetProjectBounds(double fileWidth)
    {
      int projectWidth = (int)System.Math.Ceiling(NumFiles * fileWidth);
      double left = (StartingIndex * fileWidth);
      double top = 6;
      double height = 4;
      return new Rect(left, top, projectWidth, height);
    }

    /// <summary>
    /// The count is how many sections of at least 6 pixels fit, plus one if none fit or more than
    /// 0.7 of another would. The width is then spread evenly. Example: 12 files 2 pixels wide give
    /// a 24-pixel project, 4 sections of 6 pixels and 3 files each.
    /// </summary>
    void GetSectionsInfo(double projectWidth, double fileWidth, out double sectionWidth, out int sectionsCount, out double filesInSection)
    {
      sectionWidth = System.Math.Max(6, fileWidth);
      sectionsCount = (int)(projectWidth / sectionWidth);
      double remainder = (projectWidth / sectionWidth) - sectionsCount;
      if ((sectionsCount < 1) || (remainder > 0.7))
        sectionsCount = sectionsCount + 1;
      sectionWidth = projectWidth / sectionsCount;
      filesInSection = NumFiles / sectionsCount;
    }
    void GetBoundsInfo(double fileWidth, out Rect projectRect, out double sectionWidth, out int sectionsCount, out double filesInSection)
    {
      projectRect = GetProjectBounds(fileWidth);
      GetSectionsInfo(projectRect.Width, fileWidth, out sectionWidth, out sectionsCount, out filesInSection);
    }
    private void PaintFiles(IDrawingSurface context, double fileWidth)
    {
      Rect projectRect; double sectionWidth; int sectionsCount; double filesInSection;
      GetBoundsInfo(fileWidth, out projectRect, out sectionWidth, out sectionsCount, out filesInSection);
      FlatWpfFilePainter wpfFilePainter = new FlatWpfFilePainter();
      _ActiveFileName = CodeRush.File.Active;
      double top = 4;
      double left = projectRect.Left;
      for (int i = 0; i < sectionsCount; i++)
      {
        Rect rect = new Rect(left, 0, sectionWidth, top);
        // Start indices are rounded up and kept within the last file, and the last section takes
        // every remaining file, so fractional counts drop no files at the end.
        int filesInSectionStartIndex = (int)System.Math.Ceiling(i * filesInSection);
        if (filesInSectionStartIndex > (NumFiles - 1))
          filesInSectionStartIndex = (NumFiles - 1);
        if(i == sectionsCount -1)
          filesInSection = NumFiles - filesInSectionStartIndex;
        wpfFilePainter.PaintSection(context, rect, SolutionPainter.EnumFiles(Files, filesInSectionStartIndex, (int)filesInSection));
        left += sectionWidth;
      }
      _ActiveFileName = string.Empty;
    }
    public void Paint(IDrawingSurface context, System.Drawing.Rectangle rect, double fileWidth, bool isOdd)
    {
      if(fileWidth < 0)
        fileWidth = 0;
      PaintProject(context, fileWidth, isOdd);
      PaintFiles(context, fileWidth);
    }
    /// <summary>
    /// Returns null left or right of the band; an x past the last section edge falls into the last
    /// section. The worst file of that section is returned, or, if there is none, the file at
    /// StartingIndex plus the section's offset.
    /// </summary>
    public override SourceFile GetFile(int x, int y, double fileWidth)
    {
      Rect projectRect; double sectionWidth; int sectionsCount; double filesInSection;
      GetBoundsInfo(SolutionPainter.FileWidth, out projectRect, out sectionWidth, out sectionsCount, out filesInSection);
      if ((x < projectRect.Left) || (x > projectRect.Right)) return null;
      var sectionIndex = System.Math.Min((int)((x - projectRect.Left) / sectionWidth), sectionsCount - 1);
      var filesOffset = (int)(sectionIndex * filesInSection);
      if (sectionIndex == sectionsCount - 1)
        filesInSection = NumFiles - filesOffset;
      var file = SolutionPainter.GetWorstFile(Files, filesOffset, (int) filesInSection);
      if (file == null)
        return GetFile(StartingIndex + filesOffset);
      return file.SourceFile;
    }

    internal static string ActiveFileName
    {
      get { return _ActiveFileName; }
    }
  }
}
