using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>What kind of view a resource's data is shown in: an image (or an icon), or a resource dictionary.</summary>
    static class ResourceHelper {
        public static bool IsImage(object data) => data is ImageSource;
        public static bool IsIcon(object data) => data is System.Drawing.Icon;
        public static bool IsResourceDictionary(object data) => data is ResourceDictionary;
    }
}
