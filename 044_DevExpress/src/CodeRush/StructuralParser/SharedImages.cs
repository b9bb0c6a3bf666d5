/*
 * Static holder for the shared 16-pixel icons: three image strips loaded from embedded PNG
 * resources and sliced into 16x16 cells, plus a sorted collection built from a resource manager
 * chosen by Visual Studio version. Each list is built on first use through its property, or all at
 * once by PrepareImages, and kept in static fields. Draw and HighlightDraw test a cell's corners
 * against the clip and then trim hidden columns on the left before painting, optionally with
 * reduced opacity. List returns whichever strip UseColorImages or UseMonochromeImages selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
namespace DevExpress.CodeRush.StructuralParser {
  public sealed class SharedImages {
    private const string RES_BASE_NAME = "DevExpress.CodeRush.StructuralParser.Images.";
    private const string RES_SOURCEMODEL = "SourceModel.png";
    private const string RES_SOURCEMODELBLUE = "SourceModelBlue.png";
    private const string RES_SOURCEMODELWHITE = "SourceModelWhite.png";
    static ImageList _SelectedImageList;
    static ImageList _SourceModel;
    static ImageList _SourceModelBlue;
    static ImageList _SourceModelWhite;
    static ImageCollectionBase _Images16x16;
    SharedImages() {
    }
    private static ImageList CreateImageList(string resourceName) {
      return CreateImageList(Assembly.GetExecutingAssembly(), RES_BASE_NAME + resourceName);
    }
    public static ImageList CreateImageList(Assembly assembly, string resourceName) {
      ImageList images = new ImageList();
      images.ColorDepth = ColorDepth.Depth32Bit;
      images.ImageSize = new Size(16, 16);
      bool transparentColorSet = false;
      using (Stream stream = assembly.GetManifestResourceStream(resourceName)) {
        using (Image loaded = Image.FromStream(stream))
        using (Bitmap source = new Bitmap(loaded)) {
          if (!transparentColorSet) {
            // The top-left pixel of the strip sets the transparent color for every cell in the
            // list, so that pixel must hold the background color.
            Color transparentColor = source.GetPixel(0, 0);
            images.TransparentColor = transparentColor;
            transparentColorSet = true;
          }
          // Cells are taken left to right from the top 16 rows; integer division drops a partial
          // cell, so a 200-pixel-wide strip yields 12 images and ignores its last 8 columns.
          int count = source.Width / 16;
          for (int i = 0; i < count; i++) {
            Bitmap bitmap = source.Clone(new Rectangle(i * 16, 0, 16, 16), source.PixelFormat);
            images.Images.Add(bitmap);
          }
        }
      }
      return images;
    }
    /// <summary>
    /// Probes (x, y), (x+16, y), (x, y+16) and (x+16, y+16) against the clip; a cell whose probed
    /// corners all fall outside the visible region is skipped even if its middle would show.
    /// </summary>
    private static bool IsImageVisible(Graphics graphics, int x, int y) {
      return graphics.IsVisible(x, y)
          || graphics.IsVisible(x + 16, y + 16)
          || graphics.IsVisible(x + 16, y)
          || graphics.IsVisible(x, y + 16);
    }
    private static void Draw(Graphics graphics, int x, int y, ImageList imageList, int imageIndex, double opacity) {
      using (Bitmap image = imageList.Images[imageIndex] as Bitmap) {
      int sourceX = 0;
      int width = image.Width;
      int height = image.Height;
      int left = x;
      int top = y;
      int right = left + width;
      int bottom = top + height;
      int destX = sourceX;
      int newWidth = width;
      bool failed = true;
      // Counts hidden pixels along each row until the first visible one, resetting destX and
      // newWidth after a fully hidden row. For example, if rows 0 and 1 are hidden and row 2
      // becomes visible at column 4, destX ends at 4 and newWidth at 12 for a 16-wide cell.
      for (int posY = top; posY < bottom; posY++) {
        for (int posX = left; posX < right; posX++) {
          if (graphics.IsVisible(posX, posY)) {
            failed = false;
            break;
          } else {
            destX++;
            newWidth--;
          }
        }
        if (!failed)
          break;
        else {
          destX = sourceX;
          newWidth = width;
        }
      }
      if (failed)
        return;
      // Only the left edge is trimmed; pixels hidden to the right, above or below are left to
      // DrawImage's own clipping, and x moves right by the trimmed amount so the visible part
      // stays in place.
      sourceX = destX;
      width = newWidth;
      x = left + sourceX;
      // A left clip of 10 on a 16-wide image leaves width 6, and that visible part is
      // still drawn.
      if (width <= 0)
        return;
      // Bitmap.Clone reports a rectangle it cannot copy with OutOfMemoryException; that case is
      // logged and the cell is not drawn.
      try {
        using (Bitmap clippedBmp = image.Clone(new Rectangle(sourceX, 0, width, height), image.PixelFormat)) {
          // Opacity below 1 goes through the graphics service, and its returned image is disposed
          // right after drawing; 1 or more draws the clipped copy directly.
          if (opacity < 1) {
            using (Image imageWithOpacity = ParserServices.GraphicsService.SetImageOpacity(clippedBmp, (float)opacity))
              graphics.DrawImage(imageWithOpacity, x, y);
          } else
            graphics.DrawImage(clippedBmp, x, y);
        }
      } catch (OutOfMemoryException) {
        Log.SendError("Error creating clipped bitmap. X = {0}, Y = {1}, Width = {2}, Height = {3}", sourceX, 0, width, height);
      }
      }
    }
    /// <summary>
    /// Collects each Image value from the invariant-culture resource set, tags it with its resource
    /// key and sorts by key with string.Compare, so an icon's index is the rank of its resource
    /// name; images without a string key compare as equal.
    /// </summary>
    private static void CreateImageList(ResourceManager resourceManager, ImageCollectionBase result) {
      if (resourceManager == null || result == null)
        return;
      List<Image> images = new List<Image>();
      ResourceSet set = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
      foreach (object resourceKeyObject in set) {
        System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)resourceKeyObject;
        object key = entry.Key;
        object value = entry.Value;
        Image img = value as Image;
        if (img != null) {
          img.Tag = entry.Key;
          images.Add(img);
        }
      }
      images.Sort((Image img1, Image img2) => {
        if (img1 == null || img2 == null)
          return 0;
        string imageName1 = img1.Tag as string;
        string imageName2 = img2.Tag as string;
        if (string.IsNullOrEmpty(imageName1) || string.IsNullOrEmpty(imageName2))
          return 0;
        return string.Compare(imageName1, imageName2);
      });
      result.Images.AddRange(images.ToArray());
    }
    /// <summary>
    /// Clears and refills the existing collection, so references already handed out by Images16x16
    /// see the rebuilt icons; Metropolis selects the Metro resources and any other set the color
    /// ones.
    /// </summary>
    private static void CreateImage16x16(IconsSet iconsSet) {
      if (_Images16x16 == null)
        _Images16x16 = new ImageCollectionBase();
      else
        _Images16x16.Clear();
      ResourceManager rmgr = iconsSet == IconsSet.Metropolis ? Images.Images16x16_Metro.ResourceManager : Images.Images16x16.ResourceManager;
      CreateImageList(rmgr, _Images16x16);
    }
    private static void CreateImage16x16() {
      IconsSet iconsSet = GetIconsSet();
      CreateImage16x16(iconsSet);
    }
    /// <summary>
    /// Metropolis from Visual Studio 2015 onward, the color set for older versions.
    /// </summary>
    private static IconsSet GetIconsSet() {
      if (!VisualStudioManager.VersionAtLeast(VisualStudioVersion.VS2015))
        return IconsSet.Color;
      return IconsSet.Metropolis;
    }
    private static IDecoupledStorage GetStorage(string page) {
      if (!ParserServices.HasSourceModelService)
        return null;
      ISourceModelService service = ParserServices.SourceModelService;
      if (service == null)
        return null;
      return service.GetStorage(string.Empty, "OptionsDialog");
    }
    /// <summary>
    /// Each strip property loads its resource on first read and caches it in the static field for
    /// later calls.
    /// </summary>
    private static ImageList SourceModel {
      get {
        if (_SourceModel == null)
          _SourceModel = CreateImageList(RES_SOURCEMODEL);
        return _SourceModel;
      }
    }
    private static ImageList SourceModelBlue {
      get {
        if (_SourceModelBlue == null)
          _SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
        return _SourceModelBlue;
      }
    }
    private static ImageList SourceModelWhite {
      get {
        if (_SourceModelWhite == null)
          _SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
        return _SourceModelWhite;
      }
    }
    public static void Draw(Graphics graphics, int x, int y, int imageIndex) {
      Draw(graphics, x, y, imageIndex, 1.0);
    }
    public static void Draw(Graphics graphics, int x, int y, int imageIndex, double opacity) {
      if (IsImageVisible(graphics, x, y))
        Draw(graphics, x, y, List, imageIndex, opacity);
    }
    public static void HighlightDraw(Graphics graphics, int x, int y, int imageIndex) {
      HighlightDraw(graphics, x, y, imageIndex, 1.0);
    }
    public static void HighlightDraw(Graphics graphics, int x, int y, int imageIndex, double opacity) {
      if (IsImageVisible(graphics, x, y))
        Draw(graphics, x, y, HighlightList, imageIndex, opacity);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void PrepareImages() {
      PrepareImages(GetIconsSet());
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void PrepareImages(IconsSet iconsSet) {
      _SourceModel = CreateImageList(RES_SOURCEMODEL);
      _SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
      _SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
      CreateImage16x16(iconsSet);
    }
    public static void UseColorImages() {
      _SelectedImageList = SourceModel;
    }
    public static void UseMonochromeImages() {
      _SelectedImageList = SourceModelBlue;
    }
    /// <summary>
    /// Defaults to the color strip when neither Use method has been called.
    /// </summary>
    public static ImageList List {
      get {
        if (_SelectedImageList == null)
          _SelectedImageList = SourceModel;
        return _SelectedImageList;
      }
    }
    public static ImageList HighlightList {
      get { return SourceModelWhite; }
    }
    public static ImageCollectionBase Images16x16 {
      get {
        if (_Images16x16 == null)
          CreateImage16x16();
        return _Images16x16;
      }
    }
  }
}
