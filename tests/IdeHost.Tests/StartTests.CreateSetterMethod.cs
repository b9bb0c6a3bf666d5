using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's part-1 refactorings, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Create Setter Method (Refactor_CreateSetterMethod) is offered on a field from the start: the target picker
		/// it starts (the options' default place) takes Enter, and a method assigning its parameter to the field is written there.
		/// </summary>
		[Fact]
		public void CreateSetterMethod_WritesAMethodThatAssignsTheField()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Setter.cs");
			File.WriteAllText(file, "class C\n{\n  int count;\n  int F()\n  {\n    return count;\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Setter Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "3:8", "Ctrl+Shift+Q, Enter");

			string text = output.Replace("\r\n", "\n");
			Assert.Contains("Text of " + file, text);
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("class C\n{\n    public void SetCount(int count)\n    {\n        this.count = count;\n    }\n    int count;", text);
		}

		/// <summary>Create Setter Method is not offered on a read-only field: the file stays as it was.</summary>
		[Fact]
		public void CreateSetterMethod_IsNotOfferedOnAReadOnlyField()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "ReadOnly.cs");
			string text = "class C\n{\n  readonly int count;\n}";
			File.WriteAllText(file, text);
			WriteShortcuts(new[] { "SmartTagExecute", "Create Setter Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			Assert.Contains("Text of " + file + ":\n" + text, Run(file, "Keys", "3:17", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n"));
		}
	}
}
