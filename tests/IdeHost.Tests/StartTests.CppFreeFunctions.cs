using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings on C++ functions outside any type, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Boolean to Enum on a free C++ function declares the enum above the function and passes its values at the calls:
		/// on an unused parameter (044's parameter search gave the parameter itself as a use of it, and a free function
		/// counted as private, so its calls were not searched), and on the return type, whose new name is written where
		/// the enum goes.
		/// </summary>
		[Fact]
		public void BooleanToEnum_OnAFreeFunction_DeclaresTheEnumAboveItAndChangesItsCalls()
		{
			string solution = WriteCppSolution("B.cpp", "void show(bool visible)\n{\n}\n\nvoid f()\n{\n\tshow(true);\n}\n");

			string output = TrimLines(Run(solution, "SmartTagExecute", "App/B.cpp:1:11", "Boolean to Enum"));

			Assert.Contains(":\nenum showParam\n{\nSuccess,\nFailure\n};\nvoid show(showParam visible)\n{\n}\n\nvoid f()\n{\nshow(showParam::Success);\n}\n", output);

			solution = WriteCppSolution("B.cpp", "bool isOn(int x)\n{\n\treturn x > 0;\n}\n\nvoid f()\n{\n\tbool b = isOn(1);\n}\n");

			output = TrimLines(Run(solution, "SmartTagExecute", "App/B.cpp:1:2", "Boolean to Enum"));

			Assert.Contains(":\nenum isOnResult\n{\nSuccess,\nFailure\n};\nisOnResult isOn(int x)\n{\nreturn x > 0 ? isOnResult::Success : isOnResult::Failure;\n}\n", output);
			Assert.Contains("\nbool b = isOn(1) == isOnResult::Success;\n", output);
		}
	}
}
