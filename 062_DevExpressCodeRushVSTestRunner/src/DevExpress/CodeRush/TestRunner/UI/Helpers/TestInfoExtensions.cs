using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.UI.Helpers {
	public static class TestInfoExtensions {
		/// <summary>The test's name as the runner shows it: "Namespace.Type.Method" for a method, else its name.</summary>
		public static string GetDisplayFullName(this TestInfo test) {
			if (test == null)
				return string.Empty;
			var member = test as MemberTestInfo;
			return member != null && !string.IsNullOrEmpty(member.InstanceType) ? member.InstanceType + "." + member.Name : test.Name;
		}
	}
}
