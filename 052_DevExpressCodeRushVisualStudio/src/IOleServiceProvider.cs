/*
 * Queries a COM service by service guid and interface guid, returning an HRESULT.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio
{
    public interface IOleServiceProvider
    {
        int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
    }
}
