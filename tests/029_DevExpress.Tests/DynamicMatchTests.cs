using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class DynamicMatchTests {
		[Fact]
		public void ALiteralSegmentHasNoReplacement() {
			Assert.Empty(new DynamicMatch("new?Type?").ReplaceSequence);
		}
	}
}
