using System.Linq;
using CR_CodeCleanup;
using CR_CodeCleanup.Rules.Xaml;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace FeatureAdvisorTests
{
	public class CodeCleanupServiceTests
	{
		[Fact]
		public void RulesOfALanguage_KeepTheStateAndOrderTheOptionsPageSaved()
		{
			CodeProviderTests.Start();
			CodeCleanupService service = new CodeCleanupService();
			CodeCleanupRuleBase[] rules = service.GetCleanupRules(ParserLanguageID.CSharp).ToArray();
			Assert.Contains(rules, rule => rule is ForceBracesInIfElseStatements);
			Assert.DoesNotContain(rules, rule => rule is RemoveDefaultValues);
			Assert.Contains(service.GetCleanupRules(ParserLanguageID.Xaml), rule => rule is RemoveDefaultValues);
			Assert.All(rules, rule => Assert.False(rule.Enabled));

			CodeCleanupRuleBase last = rules.Last();
			last.Value = true;
			last.Index = -1;
			service.GetCleanupRules(ParserLanguageID.CSharp).ApplyFormatting = true;
			service.SaveCodeCleanup();

			service.ResetCleanupRules();
			CodeCleanupSettings read = service.GetCleanupRules(ParserLanguageID.CSharp);
			CodeCleanupRuleBase first = read.First();
			Assert.Equal(last.Name, first.Name);
			Assert.True(first.Enabled);
			Assert.True(read.ApplyFormatting);
			Assert.False(service.GetCleanupRules(ParserLanguageID.Xaml).ApplyFormatting);
		}
	}
}
