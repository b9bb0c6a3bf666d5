using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using RalsaBex;
using Xunit;
using Assert = Xunit.Assert;

namespace RalsaBex.Tests
{
	public class VBLanguageTests
	{
		const string Module = "Module Program\n    Sub Main()\n        Dim total As Integer = 0\n        For i As Integer = 1 To 10\n            total += i\n        Next\n    End Sub\nEnd Module\n";

		[Fact]
		public void PlugInsLanguageExtension_AnswersTheCoreForVisualBasic()
		{
			// As the host starts the core: its services set up, then the core marked initialized,
			// so that the plug-in's extension registers itself when the plug-in is created.
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			try
			{
				VBLanguagePlugIn plugIn = new VBLanguagePlugIn();

				ParserBase parser = CodeRush.Language.GetParserFromFileExt(".vb");
				Assert.IsType<VB10Parser>(parser);
				SourceFile file = (SourceFile)parser.ParseString(Module);
				Module module = (Module)file.Nodes[0];
				Assert.Equal("Program", module.Name);
				Assert.Equal("Main", ((Method)module.Nodes[0]).Name);
				Assert.Equal("System.Int32", CodeRush.Language.GetFullTypeName("Integer", "Basic"));
				Assert.Equal("Date", CodeRush.Language.GetSimpleTypeName("System.DateTime", "Basic"));
				Assert.True(CodeRush.Language.IsKeyword("Module", "Basic"));
				Assert.True(CodeRush.Language.IsKeyword("module", "Basic"));
				Assert.False(CodeRush.Language.IsKeyword("Program", "Basic"));
				Assert.Equal("[Class]", CodeRush.Language.GetIdentifierFromKeyword("Class", "Basic"));
				Assert.Equal(PrimitiveType.Int16, CodeRush.Language.GetBinaryOperatorType(PrimitiveType.Byte, PrimitiveType.SByte, "Basic"));

				TokenCollection tokens = CodeRush.Language.GetTokens("Dim s = \"a\" & 1 ' note", "Basic");
				Assert.Equal(new[] { "Dim", "s", "=", "\"a\"", "&", "1", "' note" }, tokens.Select(t => t.Value).ToArray());
				Assert.Equal(new[] { "Keyword", "Identifier", "Operator", "String", "Operator", "Number", "Comment" },
					tokens.Select(t => CodeRush.Language.GetTokenCategory(t, "Basic")).ToArray());
				plugIn.Dispose();
			}
			finally
			{
				CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			}
		}
	}
}
