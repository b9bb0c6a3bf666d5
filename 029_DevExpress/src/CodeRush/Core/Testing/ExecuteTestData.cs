/*
 * Carries what a test run needs: assembly and framework paths, project and provider names, a XAP
 * file name, filters, a listener, and a free-form string property bag. The setters are internal,
 * so outside code only reads them. AssemblyTestFilter is a filter that only reports the Assembly
 * filter type.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	[Serializable]
	public class ExecuteTestData {
		Dictionary<string, string> _Properties;
		public string AssemblyLocation { get; internal set; }
		public string FrameworkPath { get; internal set; }
		public string ProjectName { get; internal set; }
		public string ProviderName { get; internal set; }
		public string XapFileName { get; internal set; }
		public IEnumerable<ITestFilter> Filters { get; internal set; }
		public IUnitTestExecuteListener Listener { get; internal set; }
		/// <summary>
		/// Null or empty names are ignored. An existing name is overwritten, and the dictionary is
		/// created on first use.
		/// </summary>
		public void AddProperty(string name, string value) {
			if(string.IsNullOrEmpty(name)) return;
			if(_Properties == null)
				_Properties = new Dictionary<string, string>();
			_Properties[name] = value;
		}
		/// <summary>
		/// Returns null both for an unknown name and when no property was ever added.
		/// </summary>
		public string GetProperty(string name) {
			if(_Properties == null || string.IsNullOrEmpty(name)) return null;
			string value;
			if(_Properties.TryGetValue(name, out value)) return value;
			return null;
		}
	}
	[Serializable]
	public class AssemblyTestFilter : ITestFilter {
		public TestFilterType FilterType { get { return TestFilterType.Assembly; } }
	}
}
