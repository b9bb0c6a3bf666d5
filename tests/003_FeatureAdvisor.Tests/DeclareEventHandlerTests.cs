using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace FeatureAdvisorTests
{
	/// <summary>The handler Declare Event Handler (Code_CreateAspEventHandler) writes in a C# code-behind.</summary>
	public class DeclareEventHandlerTests
	{
		/// <summary>
		/// The provider types the handler by the event delegate's return type as the assembly names it
		/// (System.Void): C# writes void (it wrote System.Void, which C# doesn't compile).
		/// </summary>
		[Fact]
		public void HandlerOfAVoidDelegate_IsWrittenVoid()
		{
			Method method = new Method("System.Void", "Send_Click");
			method.Visibility = MemberVisibility.Private;
			method.Parameters.Add(new Param("object", "sender"));
			string code = new CSharpCodeGen().GenerateCode(method);
			Assert.StartsWith("private void Send_Click(object sender)", code.Trim());
		}
	}
}
