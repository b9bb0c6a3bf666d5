/*
 * Serves the images used to show source model elements. Drawing, highlighting and the image lists
 * are all passed on to SharedImages, and the static methods switch it between color and monochrome
 * sets. GetSourceModelImage and GetSourceModelHighlightImage convert an entry of the matching
 * image list into a ZenmeRix platform image the first time its index is requested. They cache the
 * result per index in one of two separate dictionaries. The Visual Studio icons are loaded from
 * embedded resources when first read and then kept.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Platform.Drawing;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;

namespace DevExpress.CodeRush.Core
{
    public sealed class Resources : Service
    {
        private System.Drawing.Bitmap _VS2008Icon = null;
        private System.Drawing.Bitmap _VS2010Icon = null;

        /// <summary>
        /// Maps a list index to its converted image, so each index is converted at most once. One
        /// dictionary serves normal images and the other highlight images.
        /// </summary>
        private Dictionary<int, DevExpress.ZenmeRix.Platform.Drawing.Image> _SourceModelImagesCache;
        private Dictionary<int, DevExpress.ZenmeRix.Platform.Drawing.Image> _SourceModelHighlightImagesCache;
        private Dictionary<int, Image> _Images16x16;

        internal Resources()
        {
            _SourceModelImagesCache = new Dictionary<int, DevExpress.ZenmeRix.Platform.Drawing.Image>();
            _SourceModelHighlightImagesCache = new Dictionary<int, DevExpress.ZenmeRix.Platform.Drawing.Image>();
            _Images16x16 = new Dictionary<int, System.Drawing.Image>();
        }
      

        protected internal override string Name
        {
            get { return "Resources"; }
        }

        public static void UseColorImages()
        {
            SharedImages.UseColorImages();
        }
        public static void UseMonochromeImages()
        {
            SharedImages.UseMonochromeImages();
        }

        public void DrawSourceModelImage(System.Drawing.Graphics graphics, int x, int y, int imageIndex)
        {
            DrawSourceModelImage(graphics, x, y, imageIndex, 1.0);
        }
        /// <summary>
        /// An opacity of 1.0 is what the overload without opacity passes.
        /// </summary>
        public void DrawSourceModelImage(System.Drawing.Graphics graphics, int x, int y, int imageIndex, double opacity)
        {
            SharedImages.Draw(graphics, x, y, imageIndex, opacity);
        }

        public void HighlightSourceModelImage(System.Drawing.Graphics graphics, int x, int y, int imageIndex)
        {
            HighlightSourceModelImage(graphics, x, y, imageIndex, 1.0);
        }
        public void HighlightSourceModelImage(System.Drawing.Graphics graphics, int x, int y, int imageIndex, double opacity)
        {
            SharedImages.HighlightDraw(graphics, x, y, imageIndex, opacity);
        }
        public ZenmeRix.Platform.Drawing.Image GetSourceModelImage(int index)
        {
            ZenmeRix.Platform.Drawing.Image result = null;
            try
            {
                // A cached index returns at once, without touching the image list.
                if (_SourceModelImagesCache.TryGetValue(index, out result))
                    return result;

                // A missing index or a failed conversion throws here, and no cache entry is added.
                System.Drawing.Image underlyingImage = SourceModelImages.Images[index];
                result = ZenmeRix.Platform.Drawing.Image.ConvertFrom(underlyingImage);
                _SourceModelImagesCache.Add(index, result);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than passed to the caller, who gets null and can ask
                // again later, since nothing was cached.
                LogBase<Log>.SendException(ex);
            }
            return result;
        }
        /// <summary>
        /// Works like GetSourceModelImage but reads the highlight list and has its own cache, so
        /// the same index can hold different images in the two caches.
        /// </summary>
        public ZenmeRix.Platform.Drawing.Image GetSourceModelHighlightImage(int index)
        {
            ZenmeRix.Platform.Drawing.Image result = null;
            try
            {
                if (_SourceModelHighlightImagesCache.TryGetValue(index, out result))
                    return result;

                System.Drawing.Image underlyingImage = SourceModelHighlightImages.Images[index];
                result = ZenmeRix.Platform.Drawing.Image.ConvertFrom(underlyingImage);
                _SourceModelHighlightImagesCache.Add(index, result);
            }
            catch (Exception ex)
            {
                LogBase<Log>.SendException(ex);
            }
            return result;
        }

        public System.Windows.Forms.ImageList SourceModelImages
        {
            get
            {
                return SharedImages.List;
            }
        }
        public ImageCollectionBase Images16x16
        {
            get
            {
                return SharedImages.Images16x16;
            }
        }
        public System.Windows.Forms.ImageList SourceModelHighlightImages { get { return SharedImages.HighlightList; } }
        public System.Drawing.Bitmap VisualStudioIcon
        {
            get
            {
                // Versions older than VS2010 get the 2008 icon, and all later versions get the
                // 2010 icon.
                if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                    return this.VisualStudio2008Icon;

                return this.VisualStudio2010Icon;
            }
        }

        public System.Drawing.Bitmap VisualStudio2008Icon
        {
            get
            {
                // If the resource stream is not found, the field stays null, so each later read
                // tries the lookup again and returns null until it succeeds.
                if (_VS2008Icon == null)
                {
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(Resources), "Resources.VisualStudioIcon16x16.bmp");
                    if (s != null)
                        _VS2008Icon = new System.Drawing.Bitmap(s);
                }

                return _VS2008Icon;
            }
        }

        public System.Drawing.Bitmap VisualStudio2010Icon
        {
            get
            {
                if (_VS2010Icon == null)
                {
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(Resources), "Resources.VisualStudio2010Icon16x16.png");
                    if (s != null)
                        _VS2010Icon = new System.Drawing.Bitmap(s);
                }

                return _VS2010Icon;
            }
        }
    }

}
