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

		[Fact]
		public void SeeCrefToAMethodLinksEachOfItsParameters() {
			Core.Start();
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(file, "<doc><members><member name=\"T:N.C\"><summary>See <see cref=\"M:N.C.M(N.A,N.B,N.D)\"/>.</summary></member></members></doc>");
			string summary = new XmlDocReader(file)["T:N.C"].Summary.ToString();
			System.IO.File.Delete(file);
			Assert.Contains("link=\"N.A\"", summary);
			Assert.Contains("link=\"N.B\"", summary);
			Assert.Contains("link=\"N.D\"", summary);
		}
	}
}
