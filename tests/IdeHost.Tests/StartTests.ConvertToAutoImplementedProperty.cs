using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Convert to Auto-implemented Property (Refactor_Properties) on a private property over a private field:
		/// the field goes and the property is written with bodiless accessors (082's C# generator writes none for an
		/// auto-implemented property).
		/// </summary>
		[Fact]
		public void ConvertToAutoImplementedProperty_WritesTheAccessorsWithoutBodiesAndRemovesTheField()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Auto.cs");
			File.WriteAllText(file, "class C\n{\n  private int _x;\n  private int X\n  {\n    get { return _x; }\n    set { _x = value; }\n  }\n}\n");

			string output = Run(file, "SmartTagExecute", "4:15", "Convert to Auto-implemented Property");

			string text = output.Replace("\r\n", "\n");
			Assert.True(text.IndexOf("Text of " + file) >= 0, text);
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("private int X { get; set; }", text);
			Assert.DoesNotContain("_x", text);
		}
	}
}
