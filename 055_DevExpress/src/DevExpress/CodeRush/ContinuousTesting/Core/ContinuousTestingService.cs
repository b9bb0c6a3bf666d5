using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>
	/// The coverage of the solution's tests: for each test its last run with coverage (the methods it reached).
	/// A method's covering tests are the tests whose last run reached a method of its name.
	/// </summary>
	[Export(typeof(IContinuousTestingService))]
	public class ContinuousTestingService : IContinuousTestingService {
		readonly object sync = new object();
		readonly Dictionary<string, CoverageResult> resultsByTest = new Dictionary<string, CoverageResult>();

		public event EventHandler Changed;

		public void AcceptResult(CoverageResult result) {
			if (result?.Test == null)
				return;
			lock (sync)
				resultsByTest[result.Test.Name] = result;
			OnChanged();
		}

		public IEnumerable<IMethodInfo> Methods {
			get {
				lock (sync)
					return resultsByTest.Values.SelectMany(result => result.CoveredMethods.Concat(new[] { result.Test }))
						.GroupBy(method => method.Name).Select(group => group.First()).ToList();
			}
		}

		public IEnumerable<IMethodInfo> GetMethodsInDocument(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return new IMethodInfo[0];
			return Methods.Where(method => string.Equals(method.FilePath, filePath, StringComparison.OrdinalIgnoreCase)).ToList();
		}

		public IEnumerable<IMethodInfo> GetCoveringTests(IMethodInfo method) {
			if (method == null)
				return new IMethodInfo[0];
			lock (sync)
				return resultsByTest.Values.Where(result => result.CoveredMethods.Any(covered => covered.Name == method.Name))
					.Select(result => result.Test).ToList();
		}

		public void Clear() {
			lock (sync) {
				if (resultsByTest.Count == 0)
					return;
				resultsByTest.Clear();
			}
			OnChanged();
		}

		void OnChanged() {
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
