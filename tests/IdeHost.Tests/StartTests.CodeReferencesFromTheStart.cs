using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's code providers of Code_CreateAspEventHandler, Code_References and CR_CreateCode_All from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Event Handler with a Visual Basic code-behind writes the handler on lines of its own below the class's
		/// Inherits statement: an empty class's handler went in at its block's start, which in Visual Basic is the end of the
		/// class's header line. The handler is protected, as the page's class, derived from the code-behind class, binds it;
		/// a private one was out of its reach.
		/// </summary>
		[Fact]
		public void DeclareEventHandler_InAVisualBasicCodeBehind_WritesAProtectedHandlerBelowTheInheritsStatement()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"VB\" CodeBehind=\"Default.aspx.vb\" Inherits=\"A._Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Button ID=\"Button1\" runat=\"server\" OnClick=\"Button1_Click\" />\n</form>\n</body>\n</html>\n",
				"Default.aspx.vb", "Imports System\n\nNamespace A\n    Partial Public Class _Default\n        Inherits System.Web.UI.Page\n    End Class\nEnd Namespace\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/Default.aspx:5:55", "Declare Event Handler"), "Default.aspx.vb");

			Assert.Contains("    Partial Public Class _Default\n        Inherits System.Web.UI.Page\n        Protected Sub Button1_Click(ByVal sender As Object, ByVal e As EventArgs)\n", text);
			Assert.Contains("        End Sub\n    End Class\nEnd Namespace\n", text);
		}

		/// <summary>
		/// Implement IComparable and Implement ISerializable on a structure write members that compile: CompareTo cast obj
		/// with "as" and compared the structure with null, and the deserializing constructor was protected and, in C#, returned
		/// before it had assigned the fields.
		/// </summary>
		[Fact]
		public void ImplementInterfaces_OnAStructure_WriteCompilingMembers()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "S.cs");
			File.WriteAllText(file, "using System;\npublic struct S\n{\n    private string _name;\n    private int _age;\n}\n");
			string basicFile = Path.Combine(_Home, "S.vb");
			File.WriteAllText(basicFile, "Imports System\nPublic Structure S\n    Private _name As String\n    Private _age As Integer\nEnd Structure\n");

			string comparable = Run(file, "SmartTagExecute", "2:16", "Implement IComparable").Replace("\r\n", "\n");
			string serializable = Run(file, "SmartTagExecute", "2:16", "Implement ISerializable").Replace("\r\n", "\n");
			string basicSerializable = Run(basicFile, "SmartTagExecute", "2:18", "Implement ISerializable").Replace("\r\n", "\n");

			Assert.Contains("            return 1;\n        if (obj is S)\n            return CompareTo((S)obj);\n        throw new ArgumentException(\"obj is not a S\");\n    }\n", comparable);
			Assert.Contains("    public int CompareTo(S other)\n    {\n        int result = 0;\n", comparable);
			Assert.Contains("    private S(SerializationInfo info, StreamingContext context) : this()\n    {\n        if (info == null)\n", serializable);
			Assert.Contains("    Implements ISerializable\n    Private Sub New(ByVal info As SerializationInfo, ByVal context As StreamingContext)\n", basicSerializable);
		}

		/// <summary>
		/// Implement IEquatable and Implement ISerializable in a Visual Basic class that inherits and implements write the
		/// members below its Inherits and Implements statements: they went in after the class's header, above the Inherits
		/// statement, which must come first.
		/// </summary>
		[Fact]
		public void ImplementInterfaces_InVisualBasic_WriteTheMembersBelowTheInheritsAndImplementsStatements()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "B.vb");
			File.WriteAllText(file, "Imports System\nPublic Class B\nEnd Class\nPublic Class P\n    Inherits B\n    Implements ICloneable\n    Private _name As String\n"
				+ "    Public Function Clone() As Object Implements ICloneable.Clone\n        Return Me\n    End Function\nEnd Class\n");

			string equatable = Run(file, "SmartTagExecute", "4:15", "Implement IEquatable").Replace("\r\n", "\n");
			string serializable = Run(file, "SmartTagExecute", "4:15", "Implement ISerializable").Replace("\r\n", "\n");

			Assert.Contains("Public Class P\n    Inherits B\n    Implements ICloneable, IEquatable(Of P)\n    Public Overrides Function Equals(ByVal obj As Object) As Boolean\n", equatable);
			Assert.Contains("Public Class P\n    Inherits B\n    Implements ICloneable, ISerializable\n    Protected Sub New(ByVal info As SerializationInfo, ByVal context As StreamingContext)\n", serializable);
		}

		/// <summary>
		/// Implement ISerializable reads a member of a generic type back with its type arguments, and a member's type written
		/// with its namespace as it is written: the cast and the typeof were made from the type's declaration, which has no
		/// type arguments (`(List)info.GetValue("_items", typeof(List))`), and shortened against the file's usings, which took
		/// `System.` off `System.Text.StringBuilder`.
		/// </summary>
		[Fact]
		public void ImplementISerializable_CastsAMembersValueToTheTypeAsWritten()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "G.cs");
			File.WriteAllText(file, "using System;\nusing System.Collections.Generic;\nnamespace N\n{\n    public class B\n    {\n    }\n    public class P\n    {\n        private List<int> _items;\n        private B _b;\n        private System.Text.StringBuilder _sb;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "8:18", "Implement ISerializable").Replace("\r\n", "\n");

			Assert.Contains("            _items = (List<int>)info.GetValue(\"_items\", typeof(List<int>));\n            _b = (B)info.GetValue(\"_b\", typeof(B));\n", output);
			Assert.Contains("            _sb = (System.Text.StringBuilder)info.GetValue(\"_sb\", typeof(System.Text.StringBuilder));\n", output);
		}

		/// <summary>
		/// Implement IEquatable and Implement IComparable on a generic type name the type with its type parameters, in the
		/// interface, the parameters and the casts: P alone named no type (`IEquatable&lt;P&gt;` on `P&lt;T&gt;`).
		/// </summary>
		[Fact]
		public void ImplementInterfaces_OnAGenericType_NameTheTypeWithItsTypeParameters()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "P.cs");
			File.WriteAllText(file, "using System;\npublic class P<T>\n{\n    private int _a;\n}\n");
			string basicFile = Path.Combine(_Home, "P.vb");
			File.WriteAllText(basicFile, "Imports System\nPublic Class P(Of T)\n    Private _a As Integer\nEnd Class\n");

			string equatable = Run(file, "SmartTagExecute", "2:14", "Implement IEquatable").Replace("\r\n", "\n");
			string comparable = Run(basicFile, "SmartTagExecute", "2:14", "Implement IComparable").Replace("\r\n", "\n");

			Assert.Contains("public class P<T> : IEquatable<P<T>>\n", equatable);
			Assert.Contains("    public static bool operator ==(P<T> first, P<T> second)\n", equatable);
			Assert.Contains("    public bool Equals(P<T> other)\n", equatable);
			Assert.Contains("    Implements IComparable, IComparable(Of P(Of T))\n", comparable);
			Assert.Contains("        Dim other As P(Of T) = TryCast(obj, P(Of T))\n", comparable);
		}
	}
}
