using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.TestRunner.Data;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>
	/// Compares the tests of a document before and after a change: the tests it now holds, and the keys of those that
	/// it held before and no longer does. A null old document counts every test as new; a null new one (the document
	/// has left the solution) removes them all.
	/// </summary>
	public class DocumentChangesAnalyzer {
		public IReadOnlyList<TestInfo> Tests { get; private set; } = new TestInfo[0];
		public IReadOnlyList<string> RemovedTestKeys { get; private set; } = new string[0];

		public async Task ProcessChangesAsync(Document oldDocument, Document newDocument) {
			IReadOnlyList<TestInfo> oldTests = await TestFinder.FindTestsAsync(oldDocument).ConfigureAwait(false);
			Tests = await TestFinder.FindTestsAsync(newDocument).ConfigureAwait(false);
			var newKeys = new HashSet<string>(Tests.Select(test => test.Key));
			RemovedTestKeys = oldTests.Select(test => test.Key).Where(key => !newKeys.Contains(key)).Distinct().ToArray();
		}
	}
}
