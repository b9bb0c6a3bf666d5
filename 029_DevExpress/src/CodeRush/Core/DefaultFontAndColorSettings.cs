/*
 * Every name gets a setting with the same black and white pair, so the name chosen never changes
 * the colors returned.
 */
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    // InternalUseOnly
    sealed class DefaultFontAndColorSettings
    {
        private DefaultFontAndColorSettings() {}

        public static FontAndColorSetting ByName(string name)
        {
            return new FontAndColorSetting(name, Color.Black, Color.White);
        }
    }
}
