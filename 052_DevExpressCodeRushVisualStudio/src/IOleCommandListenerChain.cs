/*
 * An OLE command target to which listeners can be registered and unregistered.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.VisualStudio
{
    public interface IOleCommandListenerChain : IOleCommandTarget
    {
        void RegisterListener(IOleCommandListener listener);
        void UnRegisterListener(IOleCommandListener listener);
    }
}
