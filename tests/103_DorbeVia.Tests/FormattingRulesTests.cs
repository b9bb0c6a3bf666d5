using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DorbeVia;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class FormattingRulesTests {
		const string ElseOnNewLine = "Place 'else' statement on new line";

		[Fact]
		public void RuleValueIsStoredAndChangedForAWhile() {
			Core.Start();
			CodeStylePlugIn plugIn = new CodeStylePlugIn();
			IFormattingService formatting = CodeRush.CodeStyle.Formatting;
			BaseFormattingRule rule = formatting.GetRules(ParserLanguageID.CSharp)[ElseOnNewLine];
			Assert.True(rule.Enabled);
			try {
				rule.Value = false;
				formatting.Save(ParserLanguageID.CSharp);
				// The plug-in loaded again reads the value stored in the options.
				plugIn.FinalizePlugIn();
				plugIn = new CodeStylePlugIn();
				formatting = CodeRush.CodeStyle.Formatting;
				BaseFormattingRule stored = formatting[ParserLanguageID.CSharp][ElseOnNewLine];
				Assert.False(stored.Enabled);
				using (IRuleChanger changer = formatting.GetRuleChanger(ParserLanguageID.CSharp)) {
					Assert.True(changer.AddRuleValue(ElseOnNewLine, true));
					Assert.False(changer.AddRuleValue("No such rule", true));
					Assert.True(stored.Enabled);
				}
				Assert.False(stored.Enabled);
			}
			finally {
				formatting.GetRules(ParserLanguageID.CSharp)[ElseOnNewLine].Value = true;
				formatting.Save(ParserLanguageID.CSharp);
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void EveryCategoryIsListedForLoadingAndSaving() {
			// Loading and saving walk this list, so a category left out is never read or written.
			string[] names = DorbeVia.Formatting.BaseFormattingOptionsPage.GetFormattingCategoryNames();
			foreach (FormattingCategory category in System.Enum.GetValues(typeof(FormattingCategory)))
				Assert.Contains(DorbeVia.Formatting.BaseFormattingOptionsPage.GetFormattingCategoryName(category), names);
		}
	}
}
