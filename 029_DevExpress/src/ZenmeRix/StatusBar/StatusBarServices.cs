/*
 * Status bar service that forwards each sector call to one static engine shared by all instances.
 * While no engine exists, calls return null or do nothing. Reading Engine while it is unset asks
 * the loader to demand this service by name and logs an error if the demand fails. The engine
 * itself only comes from the setter.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Platform;
using System.ComponentModel.Design;

namespace DevExpress.ZenmeRix.StatusBar {
	public class StatusBarServices : Service, IStatusBarEngine {
		const string ExtensionName = "StatusBar";
		static IStatusBarEngine _Engine;
		public StatusBarServices() {
		}
		public IStatusBarSector AddSector(string name) {
			if (Engine == null)
				return null;
			return Engine.AddSector(name);
		}
		public IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent) {
			if (Engine == null)
				return null;
			return Engine.AddSectorWithIcon(name, icon, hintContent);
		}
		public IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent, bool useHintSettings) {
			if (Engine == null)
				return null;
			return Engine.AddSectorWithIcon(name, icon, hintContent, useHintSettings);
		}
		public void RemoveSector(string name) {
			if (Engine == null)
				return;
			Engine.RemoveSector(name);
		}
		public void RemoveSector(IStatusBarSector sector) {
			if (Engine == null)
				return;
			Engine.RemoveSector(sector);
		}
		public IStatusBarSector FindSector(string name) {
			if (Engine == null)
				return null;
			return Engine.FindSector(name);
		}
		public IStatusBarSector FindSectorOrCreate(string name) {
			if (Engine == null)
				return null;
			return Engine.FindSectorOrCreate(name);
		}


		protected internal override string Name { get { return ExtensionName; } }
		internal static IStatusBarEngine Engine {
			get {
				// The demand runs on every read while no engine is set, so each later call retries
				// it.
				if (_Engine == null) {
					DemandResult result = DevExpress.CodeRush.Core.CodeRush.LoaderEngine.DemandService(ExtensionName);
					// Bitwise test because the demand result is a flag set; any result containing
					// the Error flag counts as a failure.
					if ((result & DemandResult.Error) == DemandResult.Error)
						Log.SendErrorWithStackTrace("Attempt to demand StatusBarServices has failed.");
				}
				return _Engine;
			}
			set {
				// Only one engine may be set at a time: replacing one requires assigning null
				// first, while assigning null is always allowed.
				if (_Engine != null && value != null) 
					throw new System.InvalidOperationException("StatusBarServices.Engine is already set.");
				_Engine = value;
			}
		}
	}
}
