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

		[Fact]
		public void ClassPagesListGenericMethodsAndTellVirtualFromOverride() {
			Core.Start();
			UserGuidePlugIn plugIn = new UserGuidePlugIn();
			// Find returns the class's type parameter, which has no full name.
			Assert.Contains("<method name=\"Find\"", plugIn.BuildClassXml("System.Collections.Generic.List`1").ToString());
			string xml = plugIn.BuildClassXml("System.IO.MemoryStream").ToString();
			Assert.Matches("<method name=\"ToArray\"[^>]* modifier=\"virtual\"", xml);
			Assert.Matches("<method name=\"Read\"[^>]* modifier=\"override\"", xml);
		}
	}
}
