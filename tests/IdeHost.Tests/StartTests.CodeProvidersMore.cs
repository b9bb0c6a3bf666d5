using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>More of 003's code providers from the start: Remove Setter, Implement IComparable, Create Ancestor, Declare Event.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Remove Setter removes the setter of a property that nothing assigns: the content engine's helper for it had no
		/// availability check, so the provider was never available.
		/// </summary>
		[Fact]
		public void RemoveSetter_RemovesTheSetterOfAPropertyNothingAssigns()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "R.cs");
			File.WriteAllText(file, "class C\n{\n    int _age;\n    public int Age\n    {\n        get { return _age; }\n        set { _age = value; }\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "4:16", "Remove Setter").Replace("\r\n", "\n");

			Assert.Contains("    public int Age\n    {\n        get { return _age; }\n    }\n}\n", output);
		}

		/// <summary>
		/// Implement IComparable's CompareTo returns 1 for a null argument: the element builder dropped a return value
		/// given as a number, so it wrote "return;" in a method returning int.
		/// </summary>
		[Fact]
		public void ImplementIComparable_ReturnsOneForANullArgument()
		{
			string solution = WriteOneFileSolution("P.cs", "using System;\nclass Point\n{\n    int x;\n}\n");

			string output = TextOf(Run(solution, "SmartTagExecute", "A/P.cs:2:7", "Implement IComparable"), "P.cs");

			Assert.Contains("    public int CompareTo(object obj)\n    {\n        if (obj == null)\n            return 1;\n", output);
		}

		/// <summary>
		/// Create Ancestor writes the new ancestor's name in the type's base list: the C# extension inserted the name as
		/// plain text, with the link command around it.
		/// </summary>
		[Fact]
		public void CreateAncestor_WritesTheAncestorsNameInTheBaseList()
		{
			string solution = WriteOneFileSolution("S.cs", "class Square\n{\n    int size;\n}\n");

			string output = TextOf(Run(solution, "SmartTagExecute", "A/S.cs:1:7", "Create Ancestor"), "S.cs");

			Assert.Contains("class Square : SquareBase\n{\n", output);
		}

		/// <summary>
		/// Declare Event on a method group ("Changed += OnChanged;") declares the event of the handler's delegate: with no
		/// delegate in its context the method group resolved to nothing, and a parameter's type reference gave no element
		/// type, so the handler's parameters never matched EventHandler's.
		/// </summary>
		[Fact]
		public void DeclareEvent_OnAMethodGroup_TakesTheHandlersDelegate()
		{
			string source = "using System;\nclass C\n{\n    void OnChanged(object sender, EventArgs e)\n    {\n    }\n    public void Use()\n    {\n"
				+ "        Changed += OnChanged;\n    }\n}\n";
			string solution = WriteOneFileSolution("G.cs", source);
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Event", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = TextOf(Run(solution, "Keys", "A/G.cs:9:9", "Ctrl+Shift+Q, Enter"), "G.cs");

			Assert.True(output.Contains("    public event System.EventHandler Changed;\n    public void Use()\n"), output + _Log);
		}
	}
}
