using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using MivoVo;
using UnitTestPlugIns.Tests;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class CoreMetricsTests {
		const string Code = @"
class Account {
	int _Balance;
	public int Fee(bool vip, int amount) {
		if (vip && amount > 100)
			return 0;
		for (int i = 0; i < amount; i++)
			_Balance++;
		return vip ? 1 : 5;
	}
	public int Balance() { return _Balance; }
}";

		[Fact]
		public void MetricsAreMeasuredOnTheMembersOfParsedCode() {
			Core.Start();
			using (ParsedProject parsed = new ParsedProject(Code)) {
				LanguageElement[] methods = parsed.File.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Method)).Cast<LanguageElement>().ToArray();
				// The designer's EndInit initializes the plug-in, which registers its metrics with the core.
				CoreMetricsPlugIn plugIn = new CoreMetricsPlugIn();
				try {
					// if, &&, for and ?: each add a path to the one through the member.
					Assert.Equal(5, CodeRush.Source.GetCodeMetricValue("CyclomaticComplexity", methods[0]));
					Assert.Equal(1, CodeRush.Source.GetCodeMetricValue("CyclomaticComplexity", methods[1]));
					Assert.Equal(7, CodeRush.Source.GetCodeMetricValue("LineCount", methods[0]));
					Assert.True(CodeRush.Source.GetCodeMetricValue("MaintenanceComplexity", methods[0]) > CodeRush.Source.GetCodeMetricValue("MaintenanceComplexity", methods[1]));
					Assert.Equal("Cyclomatic Complexity", CodeRush.Source.GetCodeMetricProvider("CyclomaticComplexity").DisplayName);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void PrivateInstanceMethods_LeaveOutStaticOnes() {
			CoreProvidersAndCssSearcherTests.StartCore();
			using (ParsedProject parsed = new ParsedProject("class C { private static int A() { return 0; } private int B() { return A(); } }")) {
				LanguageElement type = parsed.File.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Class)).Cast<LanguageElement>().Single();
				CoreMetricsPlugIn plugIn = new CoreMetricsPlugIn();
				try {
					Assert.Equal(1, CodeRush.Source.GetCodeMetricValue("PrIM", type));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
			CoreProvidersAndCssSearcherTests.StartCore();
		}
	}
}
