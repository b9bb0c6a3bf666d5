using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings of the folders Refactor_All to Refactor_Loops, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Use Short Notation (Refactor_ConvertNullableTypes) on Nullable&lt;int&gt; in a one-project solution writes int?
		/// (the generator wrote a type reference made nullable with no base type as its bare name).
		/// </summary>
		[Fact]
		public void UseShortNotation_WritesTheQuestionMarkForm()
		{
			string solution = WriteOneFileSolution("N.cs", "using System;\nclass C\n{\n    Nullable<int> n;\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/N.cs:4:5", "Use Short Notation").Replace("\r\n", "\n");

			Assert.Contains("class C\n{\n    int? n;\n}\n", output);
		}

		/// <summary>
		/// Introduce ForEach Action (Refactor_Delegates) on a foreach over a List&lt;int&gt; parameter, in a one-project
		/// solution, writes the list's ForEach call (the content engine found no Array.ForEach`1, the members being matched
		/// by their bare names, and the call's resolution stopped on a metadata type reference that could not be activated).
		/// </summary>
		[Fact]
		public void IntroduceForEachAction_WritesTheListsForEachCall()
		{
			string solution = WriteOneFileSolution("L.cs", "using System;\nusing System.Collections.Generic;\nclass L\n{\n    void F(List<int> list)\n    {\n        foreach (int i in list)\n        {\n            Console.WriteLine(i);\n        }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/L.cs:7:9", "Introduce ForEach Action").Replace("\r\n", "\n");

			Assert.Contains("list.ForEach(", output);
			Assert.DoesNotContain("foreach (int i in list)", output);
		}

		/// <summary>
		/// Collapse Accessor (Refactor_Formatting) at an event's add accessor puts it on one line (the accessor kinds it asks
		/// for were kinds no element reports).
		/// </summary>
		[Fact]
		public void CollapseAccessor_PutsAnEventsAddAccessorOnOneLine()
		{
			string solution = WriteOneFileSolution("E.cs", "using System;\nclass E\n{\n    EventHandler h;\n    public event EventHandler Changed\n    {\n        add\n        {\n            h += value;\n        }\n        remove { h -= value; }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/E.cs:7:9", "Collapse Accessor").Replace("\r\n", "\n");

			Assert.Contains("    {\n        add { h += value; }\n        remove { h -= value; }\n    }\n", output);
		}

		/// <summary>
		/// Collapse Accessors (Refactor_Formatting) at a property's start word puts its getter and setter on one line each
		/// (the accessor kinds its edit compares with were kinds no element reports, so it changed nothing).
		/// </summary>
		[Fact]
		public void CollapseAccessors_PutsAPropertysAccessorsOnOneLineEach()
		{
			string solution = WriteOneFileSolution("P.cs", "class P\n{\n    int x;\n    public int X\n    {\n        get\n        {\n            return x;\n        }\n        set\n        {\n            x = value;\n        }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:4:5", "Collapse Accessors").Replace("\r\n", "\n");

			Assert.Contains("    {\n        get { return x; }\n        set { x = value; }\n    }\n", output);
		}

		/// <summary>ForEach to For is not offered over a collection indexed by key (a Hashtable's indexer takes the key, not the position).</summary>
		[Fact]
		public void ForEachToFor_IsNotOfferedOverAHashtable()
		{
			string solution = WriteOneFileSolution("H.cs", "using System.Collections;\nclass H\n{\n    void F(Hashtable h)\n    {\n        foreach (object k in h)\n        {\n            G(k);\n        }\n    }\n    void G(object a) { }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/H.cs:6:9", "ForEach to For").Replace("\r\n", "\n");

			Assert.Contains("        foreach (object k in h)\n        {\n            G(k);\n        }\n", output);
		}
	}
}
