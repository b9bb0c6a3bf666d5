using Microsoft.VisualStudio.PlatformUI;

namespace CR_IntelliRush
{
    /// <summary>
    /// The themed images of the IntelliRush popup: the IDE's image theming keeps each image themed
    /// for the current background in its weak image cache, which must be emptied when the IDE
    /// theme changes, so that the images are themed again for the new colours.
    /// </summary>
    public static class ImageTheming
    {
        public static void ResetCache()
        {
            ImageThemingUtilities.ClearWeakImageCache();
        }
    }
}
