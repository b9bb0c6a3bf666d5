using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Encapsulate Downcast (Refactor_EncapsulateDowncast), from the start in a one-project solution on the name of a
		/// method that returns a base type and is given a derived one, returns the derived type and drops the caller's cast
		/// (044's TypeReferenceExpression.GetElementType gave no type for one that is no array, so it was never offered).
		/// </summary>
		[Fact]
		public void EncapsulateDowncast_ReturnsTheDerivedType_AndDropsTheCallersCast()
		{
			string solution = WriteOneFileSolution("D.cs", "class B\n{\n}\nclass D : B\n{\n}\nclass C\n{\n    B Make()\n    {\n        return new D();\n    }\n    void Use()\n    {\n        D d = (D)Make();\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/D.cs:9:7", "Encapsulate Downcast").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "D.cs") + ":\nclass B\n{\n}\nclass D : B\n{\n}\nclass C\n{\n    D Make()\n    {\n        return new D();\n    }\n    void Use()\n    {\n        D d = Make();\n    }\n}\n", output);
		}
	}
}
