using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's property refactorings (Refactor_Properties) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Convert to Auto-implemented Property on a public property over a private field (104's content engine refused
		/// it): the field goes, the property has bodiless accessors, and the field's use in the class becomes the property's.
		/// </summary>
		[Fact]
		public void ConvertToAutoImplementedProperty_TakesAPublicPropertyOverAPrivateField()
		{
			string solution = WriteOneFileSolution("N.cs", "class C\n{\n    private string name;\n    public string Name\n    {\n        get { return name; }\n        set { name = value; }\n    }\n    void Reset()\n    {\n        name = \"none\";\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/N.cs:4:19", "Convert to Auto-implemented Property").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "N.cs") + ":\nclass C\n{\n    public string Name { get; set; }\n    void Reset()\n    {\n        Name = \"none\";\n    }\n}\n", output);
		}
	}
}
