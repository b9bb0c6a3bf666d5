/*
 * Supplies icons to CodeRush from Visual Studio's glyph and image services. Start registers this
 * instance as IconService.GlyphService and installs a theming adapter that forwards to Visual
 * Studio's ImageThemingUtilities; Stop clears both and the cached image service. Glyph requests
 * try the local GlyphCache before falling back to the Visual Studio glyph service, and file image
 * monikers come from IVsImageService2.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(DevExpress.CodeRush.Wpf.IGlyphService))]
    [Export(typeof(IStartable))]
    public class VSGlyphService : DevExpress.CodeRush.Wpf.IGlyphService, IStartable {
        private IVsImageService2 vsImageService2;

        // MEF component
        [Import]
        internal Microsoft.VisualStudio.Language.Intellisense.IGlyphService GlyphService { get; set; }

        [Import]
        public IVsServiceProvider VsServiceProvider { get; set; }

        /// <summary>
        /// A cache hit wins. Otherwise the kind is mapped to a standard glyph group and item, and
        /// null is returned when the kind has no group or the glyph service was not imported.
        /// </summary>
        public ImageSource GetGlyph(IconKind kind) {
            if (cache.TryGet(kind, null, out ImageSource image))
                return image;

            var glyphGroup = kind.GetGlyphGroup();
            var glyphItem = kind.GetGlyphItem();

            if (glyphGroup != null && GlyphService != null) {
                return GlyphService.GetGlyph((StandardGlyphGroup)glyphGroup, glyphItem);
            }

            return null;
        }

        public IVsImageService2 GetVsImageService2() {
            return (VsServiceProvider?.GetVsServiceProvider()?.GetService(typeof(SVsImageService))) as IVsImageService2;
        }

        public object GetImageMonikerForFile(string fileName) {
            if (string.IsNullOrEmpty(fileName))
                return null;

            // The image service is fetched once and reused until Stop clears it; if the lookup
            // returns null, it is tried again on the next call.
            if (vsImageService2 == null)
                vsImageService2 = GetVsImageService2();
            return vsImageService2?.GetImageMonikerForFile(fileName);
        }

        public void Start() {
            IconService.GlyphService = this;
            ImageTheming.ImageThemingUtilities = VSImageThemingUtilities.Instance;
        }

        public void Stop() {
            IconService.GlyphService = null;
            ImageTheming.ImageThemingUtilities = null;
            vsImageService2 = null;
        }
        public int Order => 10;

        class VSImageThemingUtilities : IImageThemingUtilities {
            static VSImageThemingUtilities instance;
            /// <summary>
            /// Created on first access and then reused, so every call to Start installs the same
            /// adapter.
            /// </summary>
            public static VSImageThemingUtilities Instance {
                get {
                    if (instance != null)
                        return instance;
                    instance = new VSImageThemingUtilities();
                    return instance;
                }
            }

            BitmapSource IImageThemingUtilities.GetOrCreateThemedBitmapSource(BitmapSource inputImage, Color backgroundColor, bool isEnabled, Color grayscaleBiasColor) {
                return ImageThemingUtilities.GetOrCreateThemedBitmapSource(inputImage, backgroundColor, isEnabled, grayscaleBiasColor);
            }
        }
        GlyphCache cache = new GlyphCache();
    }
}
