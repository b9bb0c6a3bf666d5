using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RallaTo;
using Xunit;
using Assert = Xunit.Assert;

namespace RallaTo.Tests
{
	public class CSharpLanguageTests
	{
		[Fact]
		public void PlugInsLanguageExtension_AnswersTheCoreForCSharp()
		{
			// As the host starts the core: its services set up, then the core marked initialized,
			// so that the plug-in's extension registers itself when the plug-in is created.
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			try
			{
				CSharpLanguage plugIn = new CSharpLanguage();

				ParserBase parser = CodeRush.Language.GetParserFromLanguageID("CSharp");
				SourceFile file = (SourceFile)parser.ParseString("class Point { int x; }");
				Assert.Equal("Point", ((Class)file.Nodes[0]).Name);
				Assert.Same(parser.GetType(), CodeRush.Language.GetParserFromFileExt(".cs").GetType());
				Assert.Equal("System.Int32", CodeRush.Language.GetFullTypeName("int", "CSharp"));
				Assert.Equal("string", CodeRush.Language.GetSimpleTypeName("System.String", "CSharp"));
				Assert.True(CodeRush.Language.IsKeyword("foreach", "CSharp"));
				Assert.False(CodeRush.Language.IsKeyword("Point", "CSharp"));
				plugIn.Dispose();
			}
			finally
			{
				CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			}
		}
	}
}
