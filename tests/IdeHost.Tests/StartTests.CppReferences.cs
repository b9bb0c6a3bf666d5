using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>044's reference search over a C++ method, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Remove Event Handler, on a handler of a ref class hooked up with +=, deletes the handler and its hookup (the
		/// reference search found no reference to a C++ method, so the refactoring was not offered).
		/// </summary>
		[Fact]
		public void RemoveEventHandler_DeletesACppHandlerAndItsHookup()
		{
			string solution = WriteCppSolution("F.cpp", "using namespace System;\nref class C\n{\n    Button^ b;\n    void Init()\n    {\n        b->Click += gcnew EventHandler(this, &C::b_Click);\n    }\n    void b_Click(Object^ sender, EventArgs^ e)\n    {\n    }\n};\n");

			string output = Run(solution, "SmartTagExecute", "App/F.cpp:9:12", "Remove Event Handler").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "App", "F.cpp") + ":\nusing namespace System;\nref class C\n{\n    Button^ b;\n    void Init()\n    {\n    }\n};\n", output);
		}
	}
}
