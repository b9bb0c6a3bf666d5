using BriteLio;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class UserGuideTests {
		[Fact]
		public void ClassPageDescribesTheClassAndItsMembers() {
			Core.Start();
			UserGuidePlugIn plugIn = new UserGuidePlugIn();
			Tag page = plugIn.BuildClassXml("System.Collections.ArrayList");
			string xml = page.ToString();
			Assert.Contains("classname=\"ArrayList\"", xml);
			Assert.Contains("namespace=\"System.Collections\"", xml);
			Assert.Contains("Count", xml);
			Assert.Contains("Add", xml);
		}
	}
}
