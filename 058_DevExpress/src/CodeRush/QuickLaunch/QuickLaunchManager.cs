/*
 * Connects CodeRush menu search to Visual Studio's global search. Initialize gets IVsGlobalSearch
 * through the DTE object's OLE service provider. RegisterCodeRushMenuSearcher and
 * UnregisterCodeRushMenuSearcher add and remove a single CodeRushMenuSearchProvider. Initialize
 * must run first; before it, or if the service was not obtained, both calls do nothing.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.QuickLaunch
{
    public class QuickLaunchManager : IVsQuickLaunchManager
    {        
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _ServiceProvider;
        private IVsGlobalSearch _VsGlobalSearch;
        private DevExpress.CodeRush.VSCore12.QuickLaunchIntegration.CodeRushMenuSearchProvider _SearchProvider;
        
        private object QueryService(Type serviceType, Type interfaceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");

            return QueryService(serviceType.GUID, interfaceType.GUID);
        }

        /// <summary>
        /// Returns null when QueryService reports a non-zero result. On success it wraps the
        /// returned pointer in a runtime callable wrapper and then releases the raw reference,
        /// because the wrapper holds its own.
        /// </summary>
        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            // Thrown when no provider was obtained.
            if (_ServiceProvider == null)
                throw new ObjectDisposedException("OleServiceProvider");

            IntPtr punk;
            int returnCode = _ServiceProvider.QueryService(ref serviceId, ref interfaceId, out punk);

            if (returnCode == 0)
            {
                object service = null;
                if (punk != IntPtr.Zero)
                {
                    service = Marshal.GetObjectForIUnknown(punk);
                    Marshal.Release(punk);
                }

                return service;
            }
            else
                return null;
        }


        public void RegisterCodeRushMenuSearcher()
        {
            if (_VsGlobalSearch == null)
                return;

            // At most one provider is registered, so repeated calls do nothing.
            if (_SearchProvider != null)
                return;
            
            _SearchProvider = new VSCore12.QuickLaunchIntegration.CodeRushMenuSearchProvider();
            _VsGlobalSearch.RegisterProvider(_SearchProvider);
        }
        
        public void UnregisterCodeRushMenuSearcher()
        {
            if (_VsGlobalSearch == null)
                return;

            if (_SearchProvider == null)
                return;

            // The provider is removed by its Category GUID, and the field is cleared so a later
            // register creates a new provider.
            _VsGlobalSearch.UnregisterProvider(_SearchProvider.Category);

            _SearchProvider = null;
        }

        public void Initialize(EnvDTE.DTE dte)
        {
            _ServiceProvider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            if (_ServiceProvider == null) 
                return;

            _VsGlobalSearch = QueryService(typeof(SVsGlobalSearch), typeof(IVsGlobalSearch)) as IVsGlobalSearch;
        }
    }
}
