/*
 * Subscribes to the shell's solution build events and turns them into configuration-change
 * notifications and build start and done notifications. Initialize gets an OLE service provider
 * from DTE, queries the solution build manager through it and advises this object. It keeps the
 * cookie that ShutDown needs to unadvise. If either lookup fails, the error is logged and no
 * subscription is made. Per-project update callbacks are acknowledged without any action.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Diagnostics.Interop;

namespace DevExpress.ZenmeRix.Solution
{
    public class SolutionManager10 : SolutionManager, IVsUpdateSolutionEvents, IVsUpdateSolutionEvents2
    {
        /// <summary>
        /// Holds DTE viewed as an OLE service provider. It stays null until Initialize obtains it,
        /// and QueryService throws while it is null.
        /// </summary>
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider _ServiceProvider;

        /// <summary>
        /// The cookie returned by AdviseUpdateSolutionEvents, meaningful only when
        /// _SolutionBuildManager is set.
        /// </summary>
        uint _UpdateSolutionEventsCookie;
        IVsSolutionBuildManager _SolutionBuildManager;

        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            if (_ServiceProvider == null)
                throw new ObjectDisposedException("OleServiceProvider");

            IntPtr instance;
            // Any HRESULT other than S_OK yields null, and so does a success that returns a null
            // pointer.
            if (_ServiceProvider.QueryService(ref serviceId, ref interfaceId, out instance) == VSConstants.S_OK)
            {
                object service = null;
                if (instance != IntPtr.Zero)
                {
                    // The runtime wrapper holds its own reference, so the raw pointer is released
                    // right after wrapping to keep the COM reference count balanced.
                    service = Marshal.GetObjectForIUnknown(instance);
                    Marshal.Release(instance);
                }

                return service;
            }

            return null;
        }
        private object QueryService(Type serviceType, Type interfaceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");
            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");
            // Services and interfaces are identified by the GUIDs attached to the given types.
            return QueryService(serviceType.GUID, interfaceType.GUID);
        }

        protected override void Initialize(DTE dte)
        {
            base.Initialize(dte);

            _ServiceProvider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            if (_ServiceProvider == null)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not QI IOleServiceProvider from DTE.");
                return;
            }

            _SolutionBuildManager = QueryService(typeof(SVsSolutionBuildManager), typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager;
            if (_SolutionBuildManager == null)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
                return;
            }

            _SolutionBuildManager.AdviseUpdateSolutionEvents(this, out _UpdateSolutionEventsCookie);
        }

        protected override void ShutDown()
        {
            if (_SolutionBuildManager != null)
                _SolutionBuildManager.UnadviseUpdateSolutionEvents(_UpdateSolutionEventsCookie);
            else
                DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
            base.ShutDown();
        }

        public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
        {
            // A null hierarchy means the solution-wide configuration changed, so the name of its
            // active configuration is reported. With no solution open, the else branch passes the
            // null hierarchy on to OnProjectConfigurationChanged.
            if (pIVsHierarchy == null && DTE.Solution != null)
            {
                SolutionBuild solutionBuild = DTE.Solution.SolutionBuild;
                if (solutionBuild != null && solutionBuild.ActiveConfiguration != null)
                    OnActiveConfigurationChanged(solutionBuild.ActiveConfiguration.Name);
            }
            else
                OnProjectConfigurationChanged(pIVsHierarchy);
            return VSConstants.S_OK;
        }
        public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }
        public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
        {
            return VSConstants.S_OK;
        }
        public int UpdateSolution_Begin(ref int pfCancelUpdate)
        {
            // pfCancelUpdate is left untouched, so the build is never cancelled here.
            EventNexus.OnSolutionBuildStarting(new SolutionBuildStartingEventArgs());
            return VSConstants.S_OK;
        }
        public int UpdateSolution_Cancel()
        {
            return VSConstants.S_OK;
        }
        public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            // The event is raised whatever fSucceeded, fModified and fCancelCommand say, and its
            // arguments carry none of them.
            EventNexus.OnSolutionBuildDone(new SolutionBuildDoneEventArgs());
            return VSConstants.S_OK;
        }
        public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            return VSConstants.S_OK;
        }
    }
}
