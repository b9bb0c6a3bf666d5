using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Introduce Parameter Object (Refactor_IntroduceParameterObject), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Runs Introduce Parameter Object at the caret with a product module installed; gives the file's text.</summary>
		string IntroduceParameterObject(string text, string caret)
		{
			string solution = WriteOneFileSolution("P.cs", text);
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"), true);
			return Run(solution, "SmartTagExecute", "A/P.cs:" + caret, "Introduce Parameter Object").Replace("\r\n", "\n");
		}

		/// <summary>
		/// On a method's name, the parameters become one object: the method takes it, its body reads the object's properties,
		/// and the call passes a new one, unqualified beside the method (the cascade hands the call itself as the reference,
		/// which the instruction refused; the Point and Size checks that follow dropped the cached analysis, so Apply wrote
		/// nothing; the call's scope, another copy of the type, was qualified). The new struct is laid out as a member of the
		/// class before the method, whose lines keep their indent.
		/// </summary>
		[Fact]
		public void IntroduceParameterObject_RewritesTheSignatureAndTheCall()
		{
			string text = "class C\n{\n    int F(int a, int b)\n    {\n        return a + b;\n    }\n    int G()\n    {\n        return F(1, 2);\n    }\n}\n";
			string output = IntroduceParameterObject(text, "3:9");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "P.cs") + ":\nclass C\n{\n    private struct FArgs\n    {\n" +
				"        private int a;\n        private int b;\n        /// <summary>\n        /// Summary for FArgs\n        /// </summary>\n" +
				"        public FArgs(int a, int b)\n        {\n            this.a = a;\n            this.b = b;\n        }\n" +
				"        public int A\n        {\n            get { return a; }\n        }\n        public int B\n        {\n            get { return b; }\n        }\n    }\n" +
				"    int F(FArgs fArgs)\n    {\n        return fArgs.A + fArgs.B;\n    }\n    int G()\n    {\n        return F(new FArgs(1, 2));\n    }\n}\n", output);
		}

		/// <summary>Not offered on a method of one parameter, nor where a parameter is passed by reference.</summary>
		[Fact]
		public void IntroduceParameterObject_IsNotOfferedOnOneParameterNorARefParameter()
		{
			foreach (string text in new[] {
				"class C\n{\n  int F(int a)\n  {\n    return a;\n  }\n}\n",
				"class C\n{\n  int F(ref int a, int b)\n  {\n    return a + b;\n  }\n}\n" })
				Assert.Contains("Text of " + Path.Combine(_Home, "A", "P.cs") + ":\n" + text, IntroduceParameterObject(text, "3:7"));
		}
	}
}
