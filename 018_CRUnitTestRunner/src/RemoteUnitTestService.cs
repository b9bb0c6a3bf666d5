/*
 * Forwards every call to the shared UnitTestService instance, so code in another application
 * domain or process can reach it through a remoting proxy, which inheriting MarshalByRefObject
 * provides. The class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using Exception = System.Exception;

namespace CR_UnitTestRunner {
    public class RemoteUnitTestService : MarshalByRefObject, ITestService {
        /// <summary>
        /// Read on every access, so each call uses whatever UnitTestService.Instance holds at that
        /// moment.
        /// </summary>
        UnitTestService Service {
            get {
                return UnitTestService.Instance;
            }
        }
        /// <summary>
        /// A null lease means the remoting object never expires, so the proxy stays valid for as
        /// long as the remote runner holds it.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }
        public IDictionary<string, string> GetAssemblySearcherCache() {
            return Service.GetAssemblySearcherCache();
        }
        #region ITestService Members
        public TestServiceState ServiceState {
            get {
                return Service.ServiceState;
            }
        }
        public void LogException(string message, Exception ex) {
            Service.LogException(message, ex);
        }
        public void OnExecuteStarted() {
            Service.OnExecuteTestsStarted();
        }
        public void OnExecuteFinished() {
            Service.OnExecuteTestsFinished();
        }
        public SolutionData GetTestsSolutionData() {
            // Comes from the service's TestRunner rather than from the service itself.
            return Service.TestRunner.SolutionData;
        }
        public ExternalRunnerArgs GetRunnerArguments() {
            return Service.OnSetupExternalProcess();
        }
        #endregion
    }
}
