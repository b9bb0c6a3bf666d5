using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's folders, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Create Overload (Refactor_CreateOverload) on a method's name: the target picker takes Enter, and an overload
		/// without the parameter is written there, declaring it as a local and returning the method's result.
		/// </summary>
		[Fact]
		public void CreateOverload_WritesAnOverloadThatReturnsTheMethodsResult()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Overload.cs");
			File.WriteAllText(file, "class C\n{\n  int F(C c)\n  {\n    return 1;\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string text = Run(file, "Keys", "3:7", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    int F()\n    {\n        C c = null;\n        return F(c);\n    }\n    int F(C c)\n", text);
		}

		/// <summary>
		/// Create Overload is offered on a method returning nothing (the parsers call it Void), whose overload calls it without
		/// a return, and not in a method's body.
		/// </summary>
		[Fact]
		public void CreateOverload_CallsAVoidMethodAndIsNotOfferedInTheBody()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Void.cs");
			string text = "class C\n{\n  void F(C c)\n  {\n    F(c);\n  }\n}";
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			File.WriteAllText(file, text);
			Assert.Contains("Text of " + file + ":\n" + text, Run(file, "Keys", "5:5", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n"));
			File.WriteAllText(file, text);
			Assert.Contains("    void F()\n    {\n        C c = null;\n        F(c);\n    }\n    void F(C c)\n", Run(file, "Keys", "3:8", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// 162's Convert to Constant (Refactor_Declarations) on a local's name makes its declaration a constant; with the caret
		/// on its initial value it is not offered.
		/// </summary>
		[Fact]
		public void ConvertToConstant_MakesALocalAConstantAtItsName()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Constant.cs");
			string text = "class C\n{\n  int F()\n  {\n    int a = 5;\n    return a;\n  }\n}";

			File.WriteAllText(file, text);
			Assert.Contains("Text of " + file + ":\n" + text, Run(file, "SmartTagExecute", "5:13", "Convert to Constant").Replace("\r\n", "\n"));
			File.WriteAllText(file, text);
			Assert.Contains("Text of " + file + ":\n" + text.Replace("int a = 5;", "const int a = 5;"), Run(file, "SmartTagExecute", "5:9", "Convert to Constant").Replace("\r\n", "\n"));
		}
	}
}
