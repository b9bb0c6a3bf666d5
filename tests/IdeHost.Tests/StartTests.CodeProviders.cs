using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's code providers (Code_Declare and the others) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>The text of the solution's file A/<paramref name="fileName"/> the run printed.</summary>
		string TextOf(string output, string fileName)
		{
			output = output.Replace("\r\n", "\n");
			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", fileName) + ":\n"));
			int next = text.IndexOf("\nText of ", 1);
			return next < 0 ? text : text.Substring(0, next);
		}

		/// <summary>
		/// Declare Local and Declare Field put the declaration on a line of its own: the declaration's code ended with a
		/// line break for C++ only, and the C# generator writes none, so it joined the statement or member after it.
		/// </summary>
		[Fact]
		public void DeclareLocalAndField_WriteTheDeclarationOnALineOfItsOwn()
		{
			string source = "class C\n{\n    int Twice(int a)\n    {\n        result = a * 2;\n        return result;\n    }\n}\n";
			string solution = WriteOneFileSolution("L.cs", source);

			string local = TextOf(Run(solution, "SmartTagExecute", "A/L.cs:5:9", "Declare Local"), "L.cs");
			string field = TextOf(Run(solution, "SmartTagExecute", "A/L.cs:5:9", "Declare Field"), "L.cs");

			Assert.Contains("    {\n        int result = 0;\n        result = a * 2;\n", local);
			Assert.Contains("{\n    private int result;\n    int Twice(int a)\n", field);
		}

		/// <summary>
		/// Create method stub looked for the assignment around a reference by the lite model's AssignmentStatement kind,
		/// which the element model's assignment doesn't report: Declare Property wrote a getter alone for an assigned
		/// reference (which doesn't compile), Declare Setter and Declare Event (on "+=") were never offered.
		/// </summary>
		[Fact]
		public void DeclareMember_SeesTheAssignmentAroundTheReference()
		{
			string source = "using System;\nclass C\n{\n    string _name;\n    public string Name { get { return _name; } }\n    public void Use()\n    {\n"
				+ "        this.Size = 5;\n        Name = \"x\";\n    }\n}\n";
			string solution = WriteOneFileSolution("P.cs", source);
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Property", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string property = TextOf(Run(solution, "Keys", "A/P.cs:8:14", "Ctrl+Shift+Q, Enter"), "P.cs");
			string setter = TextOf(Run(solution, "SmartTagExecute", "A/P.cs:9:9", "Declare Setter"), "P.cs");

			Assert.Contains("    public int Size\n    {\n        get\n        {\n            throw new NotImplementedException();\n        }\n        set\n", property);
			Assert.Contains("    public string Name\n    {\n        get { return _name; }\n        set { _name = value; }\n    }\n", setter);
		}

		/// <summary>
		/// Declare Event and Declare Property (with backing store) write the new event and field on lines of their own:
		/// the event's code, kept with its line break, and the field's code came from the C# generator with none.
		/// </summary>
		[Fact]
		public void DeclareEventAndBackingStore_WriteTheMemberOnALineOfItsOwn()
		{
			string source = "using System;\nclass C\n{\n    int _count;\n    void OnChanged(object sender, EventArgs e)\n    {\n    }\n    public void Use()\n    {\n"
				+ "        Changed += new EventHandler(OnChanged);\n        this.Size = 5;\n    }\n}\n";
			string solution = WriteOneFileSolution("E.cs", source);
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Event", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" },
				new[] { "SmartTagExecute", "Declare Property (with backing store)", "87", "True" });

			string evt = TextOf(Run(solution, "Keys", "A/E.cs:10:9", "Ctrl+Shift+Q, Enter"), "E.cs");
			string store = TextOf(Run(solution, "Keys", "A/E.cs:11:14", "Ctrl+Shift+W, Enter"), "E.cs");

			Assert.Contains("    public event System.EventHandler Changed;\n    public void Use()\n", evt);
			Assert.Contains("{\n    private int size;\n    int _count;\n", store);
		}

		/// <summary>
		/// Declare Properties and Declare Constructor declare in another type, whose file they activate: the IDE stand-in
		/// served no ItemOperations.OpenFile, so the core's File.Activate gave no document and nothing was written. A member
		/// initializer's member, undeclared yet, takes its value's type (it was typed object).
		/// </summary>
		[Fact]
		public void DeclarePropertiesAndConstructor_WriteIntoTheCreatedType()
		{
			string source = "class Widget\n{\n}\nclass C\n{\n    public void Use()\n    {\n        Widget w = new Widget { Width = 1, Height = 2 };\n"
				+ "        Widget v = new Widget(5);\n    }\n}\n";
			string solution = WriteOneFileSolution("W.cs", source);
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Properties", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" },
				new[] { "SmartTagExecute", "Declare Constructor", "87", "True" });

			string properties = TextOf(Run(solution, "Keys", "A/W.cs:8:34", "Ctrl+Shift+Q, Enter"), "W.cs");
			string constructor = TextOf(Run(solution, "Keys", "A/W.cs:9:24", "Ctrl+Shift+W, Enter"), "W.cs");

			Assert.Contains("class Widget\n{\n    public int Width { get; set; }\n    public int Height { get; set; }\n}\n", properties);
			Assert.Contains("class Widget\n{\n    public Widget(int param1)\n", constructor);
		}

		/// <summary>
		/// Add Initialization writes the field's default on a line of its own in the constructor, as a link the user may
		/// edit: the default came with a Link text command, which an insert leaves in the text, and the assignment's code,
		/// asked to keep its line break, had none, so the constructor's brace followed it.
		/// </summary>
		[Fact]
		public void AddInitialization_WritesTheDefaultOnALineOfItsOwn()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "I.cs");
			File.WriteAllText(file, "class C\n{\n    string _name;\n    public C()\n    {\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "3:12", "Add Initialization").Replace("\r\n", "\n");

			Assert.Contains("    public C()\n    {\n        _name = null;\n    }\n", output);
		}

		/// <summary>
		/// Add XML Comments writes each element of the comment (summary, param, returns) on a comment line of its own: the
		/// XML code generator wrote the elements after the summary on the summary's closing line.
		/// </summary>
		[Fact]
		public void AddXmlComments_WritesEachElementOnACommentLineOfItsOwn()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "X.cs");
			File.WriteAllText(file, "class C\n{\n    public int Twice(int a)\n    {\n        return a * 2;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "3:17", "Add XML Comments").Replace("\r\n", "\n");

			Assert.Contains("    /// </summary>\n    /// <param name=\"a\"/>\n    /// <returns/>\n    public int Twice(int a)\n", output);
		}

		/// <summary>
		/// Declare Class writes the new class into a file of its own: the IDE stand-in's views all gave the window handle 0,
		/// by which the core finds a view it doesn't know yet, so the new file's view was taken for the active file's, and
		/// the text expansion into the new file stopped after its first line (only the usings were written). The new file's
		/// usings stand one a line, a blank line after the last: the file's elements were built with no parent, so the C#
		/// formatter saw no sibling after any using and put a blank line after each.
		/// </summary>
		[Fact]
		public void DeclareClass_WritesTheClassIntoANewFile()
		{
			string source = "class C\n{\n    public void Use()\n    {\n        Shape s = new Shape();\n    }\n}\n";
			string solution = WriteOneFileSolution("D.cs", source);

			string output = TextOf(Run(solution, "SmartTagExecute", "A/D.cs:5:23", "Declare Class"), "Shape.cs");

			Assert.Contains(":\nusing System;\nusing System.Collections.Generic;\nusing System.Text;\n\npublic class Shape\n{\n    public Shape()\n    {\n", output);
		}

		/// <summary>
		/// Declare Struct for a parameterless creation declares a static constructor (a struct may declare no
		/// parameterless instance one), which C# writes with no visibility: the C# code generator wrote it public, which
		/// doesn't compile.
		/// </summary>
		[Fact]
		public void DeclareStruct_WritesTheStaticConstructorWithNoVisibility()
		{
			string source = "class C\n{\n    public void Use()\n    {\n        Shape s = new Shape();\n    }\n}\n";
			string solution = WriteOneFileSolution("D.cs", source);

			string output = TextOf(Run(solution, "SmartTagExecute", "A/D.cs:5:23", "Declare Struct"), "Shape.cs");

			Assert.Contains("public struct Shape\n{\n    static Shape()\n", output);
		}

		/// <summary>
		/// Add Missing Constructors writes the base class's public constructor, calling it: the constructors' code skipped
		/// each public base constructor, where only a private one can't be called, so nothing was written.
		/// </summary>
		[Fact]
		public void AddMissingConstructors_WritesThePublicBaseConstructor()
		{
			string source = "class Shape\n{\n    public Shape(int size)\n    {\n    }\n}\nclass Square : Shape\n{\n}\n";
			string solution = WriteOneFileSolution("S.cs", source);

			string output = TextOf(Run(solution, "SmartTagExecute", "A/S.cs:7:7", "Add Missing Constructors"), "S.cs");

			Assert.Contains("class Square : Shape\n{\n    public Square(int size) : base(size)\n    {\n", output);
		}

		/// <summary>
		/// Use Equality Operator, offered with the caret on the Equals call's name, replaces the call: it replaced the
		/// selection, which is empty there, so the new expression went in at the caret, before the call's name.
		/// </summary>
		[Fact]
		public void UseEqualityOperator_WithTheCaretOnTheName_ReplacesTheCall()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "U.cs");
			File.WriteAllText(file, "class C\n{\n    bool F(string s)\n    {\n        return s.Equals(\"a\");\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "5:18", "Use Equality Operator").Replace("\r\n", "\n");

			Assert.Contains("    {\n        return s == \"a\";\n    }\n", output);
		}
	}
}
