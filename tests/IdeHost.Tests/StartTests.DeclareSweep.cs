using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's declaring providers (Declare Attribute, Create Implementer, Declare Local) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Attribute declares a property for each named argument, named by the member the argument sets: a named
		/// argument took its name from its operator, so the property was written with no name.
		/// </summary>
		[Fact]
		public void DeclareAttribute_DeclaresAPropertyNamedByEachNamedArgument()
		{
			string csharp = RunOnFile("A.cs", "namespace N\n{\n    [Tracked(3, Name = \"x\")]\n    class C\n    {\n    }\n}\n", "SmartTagExecute", "3:6", "Declare Attribute");
			string basic = RunOnFile("A.vb", "<Tracked(3, Name:=\"x\")>\nClass C\nEnd Class\n", "SmartTagExecute", "1:3", "Declare Attribute");

			Assert.Contains("        public Tracked(int param1)\n        {\n            \n        }\n        public object Name { get; set; }\n    }\n}", csharp);
			Assert.Contains("    Public Sub New(ByVal param1 As Integer)\n        \n    End Sub\n    Public Property Name As Object\nEnd Class", basic);
		}

		/// <summary>
		/// Create Implementer writes an interface's indexer with throwing accessors: an indexer has no auto-implemented
		/// form, and "{ get; set; }" doesn't compile.
		/// </summary>
		[Fact]
		public void CreateImplementer_WritesAnIndexerWithBodies()
		{
			string text = RunOnFile("I.cs", "public interface IShape\n{\n    int this[int i] { get; set; }\n    string Name { get; }\n}\n", "SmartTagExecute", "1:19", "Create Implementer");

			Assert.Contains("    public int this[int i]\n    {\n        get\n        {\n            throw new NotImplementedException();\n        }\n        set\n        {\n            throw new NotImplementedException();\n        }\n    }\n    public string Name { get; }\n}", text);
		}

		/// <summary>
		/// An implemented indexed property names the interface's member: VB's Implements clause wrote the interface
		/// alone, and C#'s explicit indexer lost its interface qualifier.
		/// </summary>
		[Fact]
		public void CreateImplementer_NamesTheInterfacesIndexedProperty()
		{
			string basic = RunOnFile("I.vb", "Public Interface IShape\n    Default Property Item(ByVal i As Integer) As Integer\nEnd Interface\n", "SmartTagExecute", "1:19", "Create Implementer");

			string explicitText = RunOnFile("J.cs", "public interface IShape\n{\n    int this[int i] { get; set; }\n}\n", "SmartTagExecute", "1:19", "Create Implementer (explicit)");

			Assert.Contains("    Public Property Item(ByVal i As Integer) As Integer Implements IShape.Item\n", basic);
			Assert.Contains("    int IShape.this[int i]\n", explicitText);
		}

		/// <summary>
		/// Declare Local (implicit) on a call or an object creation standing as a statement declares a local for its result:
		/// each statement was looked for by a kind it didn't report, so nothing was offered.
		/// </summary>
		[Fact]
		public void DeclareLocalImplicit_DeclaresALocalForAStatementsResult()
		{
			string text = RunOnFile("L.cs", "class C\n{\n    void M()\n    {\n        Compute(3);\n    }\n    int Compute(int a)\n    {\n        return a;\n    }\n}\n", "SmartTagExecute", "5:9", "Declare Local (implicit)");

			string creation = RunOnFile("N.cs", "class P\n{\n}\nclass C\n{\n    void M()\n    {\n        new P();\n    }\n}\n", "SmartTagExecute", "8:9", "Declare Local (implicit)");

			Assert.Contains("    void M()\n    {\n        var compute = Compute(3);\n    }\n", text);
			Assert.Contains("    void M()\n    {\n        var newVariable = new P();\n    }\n", creation);
		}
	}
}
