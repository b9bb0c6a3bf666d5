using DevExpress.CodeRush.StructuralParser;
using TelraTro;
using Xunit;

namespace TelraTro.Tests
{
	public class CppCodeGenTests
	{
		[Fact]
		public void ManagedCreation_BuiltByTheCppBuilder_IsWrittenWithGcnew()
		{
			ObjectCreationExpression creation = new Cpp20ElementBuilder().BuildManagedObjectCreationExpression("Point", new[] { "x", "1" });

			string code = new CppCodeGen().GenerateCode(creation);

			Assert.IsType<ManagedObjectCreationExpression>(creation);
			Assert.Equal("gcnew Point(x, 1)", code);
		}

		[Fact]
		public void MemberAccess_IsWrittenWithTheOperatorItWasBuiltWith()
		{
			CppElementBuilder builder = new CppElementBuilder();
			CppCodeGen codeGen = new CppCodeGen();

			Assert.Equal("p->Name", codeGen.GenerateCode(builder.BuildMemberAccessReference("p", "Name", MemberAccesOperatorType.Pointer)));
			Assert.Equal("Outer::Name", codeGen.GenerateCode(builder.BuildMemberAccessReference("Outer", "Name", MemberAccesOperatorType.Colons)));
			Assert.Equal("p.Name", codeGen.GenerateCode(builder.BuildMemberAccessReference("p", "Name", MemberAccesOperatorType.Dot)));
			Assert.Equal("Name", codeGen.GenerateCode(builder.BuildMemberAccessReference(null, "Name", MemberAccesOperatorType.Pointer)));
		}
	}
}
