/*
 * Passes bitmap theming to the shell's IVsUIShell5 service. Initialize gets that service through
 * the DTE object's OLE service provider. ThemeDIBits forwards its arguments unchanged and does
 * nothing when the service was not obtained, so Initialize must run before any theming takes
 * effect. QueryService releases the raw interface pointer after wrapping it and returns null when
 * the query fails.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VSCore.VsThemes
{
    public class VSImageTheming : VSImageThemingBase
    {
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _ServiceProvider;
        private IVsUIShell5 _IVsUIShell5;

        public override void ThemeDIBits(uint dwBitmapLength, byte[] pBitmap, uint dwPixelWidth, uint dwPixelHeight, bool fIsTopDownBitmap, uint crBackground)
        {
            if (_IVsUIShell5 == null)
                return;

            _IVsUIShell5.ThemeDIBits(dwBitmapLength, pBitmap, dwPixelWidth, dwPixelHeight, fIsTopDownBitmap, crBackground);
        }

        public override void Initialize(EnvDTE.DTE dte)
        {
            _ServiceProvider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            if (_ServiceProvider == null)
                return;

            _IVsUIShell5 = QueryService(typeof(SVsUIShell), typeof(IVsUIShell5)) as IVsUIShell5;
        }

        private object QueryService(Type serviceType, Type interfaceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");

            return QueryService(serviceType.GUID, interfaceType.GUID);
        }

        /// <summary>
        /// A zero return means success; a null pointer on success still yields null.
        /// </summary>
        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            if (_ServiceProvider == null)
                throw new ObjectDisposedException("OleServiceProvider");

            IntPtr punk;
            if (_ServiceProvider.QueryService(ref serviceId, ref interfaceId, out punk) == 0)
            {
                object service = null;
                if (punk != IntPtr.Zero)
                {
                    service = Marshal.GetObjectForIUnknown(punk);
                    Marshal.Release(punk);
                }

                return service;
            }

            return null;
        }
    }
}
