namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		static readonly string[] _TestAttributes = { "Test", "TestMethod", "TestCase", "TestCaseSource", "Fact", "Theory" };
		/// <summary>A unit test: a method marked with a test framework's attribute (NUnit, MSTest, xUnit).</summary>
		public static bool IsTestMethod(IMethodElement method)
		{
			foreach (string name in _TestAttributes)
				if (HasAttribute(method, name))
					return true;
			return false;
		}
	}
}
