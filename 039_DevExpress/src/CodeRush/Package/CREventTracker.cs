/*
 * Sends package lifecycle events through a single registered event tracker. InitializeService
 * registers an AggregateEventTracker that holds one provider; each tracker that provider creates
 * forwards an event action string to UAlgo.Default. It then sends a start event carrying the
 * license type and the licensed products. FinalizeService sends a stop event first and clears the
 * tracker afterwards, so the stop event is still delivered. The static registered flag is never
 * reset, so RegisterTracker registers at most once per process.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Setup;
using DevExpress.ZenmeRix.Controls.Utils.About;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Package {
    class CREventTrackerProvider : IEventTrackerProvider {
        public IEventTracker CreateEventTracker() {
            return new CREventTracker();
        }
    }

    class CREventTracker : BaseEventTracker {
        UAlgo info;
        public CREventTracker() {
           // Each new tracker writes the static UAlgo.VersionIdExt, a value shared by every UAlgo
           // user.
           info = UAlgo.Default;
           UAlgo.VersionIdExt = 17107;
        }
        protected override void SendEvent(string eventAction) {
            info.DoEvent((byte)10, (byte)10, eventAction);
        }
        public override string Name {
            get { return "CRUAlgoEventTracker"; }
        }
    }
    [Export(typeof(IService))]
    public class CREventTrackerService : Service {
        static bool registered = false;
        static object lockObject = new object();

        public static void RegisterTracker() {
            // Checking and setting the flag under the lock stops two concurrent callers from both
            // seeing false and registering twice.
            lock (lockObject) {
                if (registered)
                    return;
                registered = true;
                CREventTrackerProvider cruaProvider = new CREventTrackerProvider();
                AggregateEventTracker tracker = new AggregateEventTracker();
                tracker.Register(new IEventTrackerProvider[] { cruaProvider });
                EventTracker.Register(tracker);
            }
        }
        static void UnRegisterTracker() {
           EventTracker.ClearTracker();      
        }
        
        public override void InitializeService() {
            RegisterTracker();
            SetupManager setup = SetupManager.Default;
            LicenseType licenseType = setup.GetLicenseType();
            string products = setup.GetLicensedProducts();
            // A null or empty product list becomes "None", giving a name such as
            // Package_Started_{license}_None rather than one that ends in a bare underscore.
            if(string.IsNullOrEmpty(products))
                products = "None";
            EventTracker.Send(string.Format("Package_Started_{0}_{1}", licenseType, products));
        }
        public override void FinalizeService() {
            EventTracker.Send("Package_Stopped");
            UnRegisterTracker();
        }
        public override string Name {
            get { return "CREventTrackerService"; }
        }
    }
}
