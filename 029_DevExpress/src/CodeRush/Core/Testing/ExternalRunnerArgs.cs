/*
 * Passes environment variables and a debug flag to an external test runner across a remoting
 * boundary by reference.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing {
	[Serializable]
	public class ExternalRunnerArgs : MarshalByRefObject {
		Dictionary<string, string> _Environments;
		bool _IsDebugMode = false;
		public ExternalRunnerArgs() {
			_Environments = new Dictionary<string, string>();
		}
		public ExternalRunnerArgs(bool isDebug)
			: this() {
			_IsDebugMode = isDebug;
		}
		/// <summary>
		/// A null lease from InitializeLifetimeService keeps this remoted object alive for as long
		/// as its application domain exists.
		/// </summary>
		public override object InitializeLifetimeService() {
			return null;
		}

		/// <summary>
		/// The first value added for a name wins, and later calls with the same name are ignored.
		/// </summary>
		public void AddEnvironmentVariable(string name, string value) {
			if(_Environments.ContainsKey(name)) return;
			_Environments.Add(name, value);
		}
		public IEnumerable<string> GetEnvironmentNames() {
			return _Environments.Keys;
		}
		/// <summary>
		/// An unknown name yields an empty string rather than null.
		/// </summary>
		public string GetEnvironmentValue(string name) {
			if(_Environments.ContainsKey(name))
				return _Environments[name];
			return string.Empty;
		}
		public bool IsDebugMode {
			get { return _IsDebugMode; }
		}
	}
}
