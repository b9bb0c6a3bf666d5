/*
 * Resolves an IconKind to a WPF image, trying a glyph first and then a resource image. Glyphs that
 * are bitmaps are re-themed against the current image background color when theming utilities
 * exist. Any exception is logged and turns into a null result, the same as when neither source has
 * an image.
 */
using System;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Controls.ThemedIcons;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public static class DecompilerIconService {
        public static ImageSource GetImage(IconKind iconKind) {
            try {
                bool isGlyph = false;
                ImageSource image = IconService.GetGlyph(iconKind);
                isGlyph = image != null;
                if(image == null) image = IconService.GetResourceImage(iconKind);
                if(image != null) {
                    if(isGlyph) {
                        BitmapSource bitmap = image as BitmapSource;
                        // Only BitmapSource glyphs can be themed, so any other glyph image is
                        // returned as it is.
                        if(bitmap == null) return image;

                        if(ImageTheming.ImageThemingUtilities != null) {
                            bitmap = ImageTheming.ImageThemingUtilities.GetOrCreateThemedBitmapSource(bitmap, ImageHelper.GetImageBackgroundColor(), true, Colors.Transparent);
                        }
                        // If theming gives null, the unthemed glyph is returned at the next step
                        // instead.
                        if(bitmap != null) return bitmap;
                    }
                    return image;
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
            return null;
        }
    }
}
