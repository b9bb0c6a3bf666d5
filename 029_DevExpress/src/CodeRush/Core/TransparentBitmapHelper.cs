/*
 * Pulls one image from an image collection as a TransparentBitmap. The caller's bitmap is returned
 * whenever no image can be taken.
 */
using System;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  public static class TransparentBitmapHelper {
    public static TransparentBitmap GetAnyBitmap(ImageCollectionBase firstList, int index, TransparentBitmap bitmap) {
      // An index outside the range, such as -1 or Images.Count, returns the fallback unchanged.
      if (firstList == null || index < 0 || index >= firstList.Images.Count)
        return bitmap;
      System.Drawing.Image image = ImageCollectionBase.GetImageListImage(firstList, index);
      if (image == null)
        return bitmap;
      System.Drawing.Bitmap newBitmap = image as System.Drawing.Bitmap;
      // An image that is not a Bitmap is copied into a new Bitmap so it can be wrapped.
      if (newBitmap == null)
        newBitmap = new System.Drawing.Bitmap(image);
      return new TransparentBitmap(newBitmap);
    }
    public static TransparentBitmap GetAnyBitmap16x16(int index, TransparentBitmap bitmap) {
      return GetAnyBitmap(SharedImages.Images16x16, index, bitmap);
    }
  }
}
