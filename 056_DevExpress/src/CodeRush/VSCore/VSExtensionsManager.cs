/*
 * Holds one process-wide static flag, TextChangedEventIsExtended, that any code can set or read;
 * instances carry no state of their own.
 */
using System.ComponentModel.Design;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VSCore {
    public class VSExtensionsManager {

        public VSExtensionsManager() {
        }

        private static bool _TextChangedEventIsExtended;
        public static bool TextChangedEventIsExtended {
            get { return _TextChangedEventIsExtended; }
            set { _TextChangedEventIsExtended = value; }
        }
    }
}
