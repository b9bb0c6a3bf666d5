using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Introduce Alias and Remove Type Qualifier (Refactor_OptimizeUsings) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// On a namespace qualifier in a type's place, Introduce Alias (replace all) writes an alias for each use and Remove
		/// Type Qualifier drops a qualifier that a using directive makes redundant: the qualifier's filter takes a type
		/// reference, and a view that tells no visible lines (no WPF editor) doesn't narrow the smart tag's range to none.
		/// </summary>
		[Fact]
		public void IntroduceAliasAndRemoveTypeQualifier_RewriteAQualifiedTypeName()
		{
			Directory.CreateDirectory(_Home);
			string alias = Path.Combine(_Home, "Alias.cs");
			File.WriteAllText(alias, "class Holder\n{\n    System.Collections.ArrayList Items;\n    System.Collections.Hashtable Table;\n}\n");
			string builder = Path.Combine(_Home, "Builder.cs");
			File.WriteAllText(builder, "using System.Text;\n\nclass Builder\n{\n    string Make()\n    {\n        System.Text.StringBuilder sb = new System.Text.StringBuilder();\n        return sb.ToString();\n    }\n}\n");

			Assert.Contains("using CollectionsAlias = System.Collections;\n\nclass Holder\n{\n    CollectionsAlias.ArrayList Items;\n    CollectionsAlias.Hashtable Table;\n}\n", Run(alias, "SmartTagExecute", "3:5", "Introduce Alias (replace all)").Replace("\r\n", "\n"));
			Assert.Contains("    {\n        StringBuilder sb = new StringBuilder();\n        return sb.ToString();\n", Run(builder, "SmartTagExecute", "7:9", "Remove Type Qualifier").Replace("\r\n", "\n"));
		}
	}
}
