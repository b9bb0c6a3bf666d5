/*
 * Creates a new VisualStudioSmartTagManager on every Create call.
 */
using DevExpress.CodeRush.Core;
using System.ComponentModel.Composition;

namespace DevExpress.ZenmeRix.MefComponents.SmartTags
{
    class VisualStudioSmartTagManagerProvider : ISmartTagManagerProvider
    {
        public ISmartTagManager Create()
        {
            return new VisualStudioSmartTagManager();
        }
    }
}
