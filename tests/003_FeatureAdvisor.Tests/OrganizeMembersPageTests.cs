using System.Linq;
using System.Reflection;
using CR_CodeCleanup;
using CR_CodeCleanup.Rules.OrganizeMembers;
using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraNavBar;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;

namespace FeatureAdvisorTests
{
	/// <summary>Organize Members' options page (CR_CodeCleanup.Rules.OrganizeMembers).</summary>
	public class OrganizeMembersPageTests
	{
		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// The class scope's "Group Public Methods" moved first on the page, committed and saved with the
		/// cleanup settings: the rule read back from them puts a public method before a field.
		/// </summary>
		[Fact]
		public void OrganizeMembersPage_GroupsItSavesAreTheOnesTheRuleOrdersBy()
		{
			CodeProviderTests.Start();
			CodeCleanupService service = new CodeCleanupService();
			OrganizeMembersRule rule = service.GetCleanupRules(ParserLanguageID.CSharp).OfType<OrganizeMembersRule>().First();
			ctlOrganizeMembersOptions page = (ctlOrganizeMembersOptions)service.GetAdvancedCleanupRuleOptionsPage(rule);
			page.Initialize(rule);
			page.RestoreDefaults();

			NavBarGroup scopes = Field<NavBarGroup>(page, "navBarScopeGroup");
			scopes.SelectedLink = scopes.ItemLinks.First(link => (CriteriaScope)link.Item.Tag == CriteriaScope.InsideClass);
			TreeListWithButtons groups = Field<TreeListWithButtons>(page, "tlGroups");
			TreeListNode publicMethods = groups.Nodes.Cast<TreeListNode>().First(node => ((CriteriaGroup)TreeListWithButtons.GetValueFromNode(node)).Name == "Group Public Methods");
			Assert.NotEqual(0, groups.Nodes.IndexOf(publicMethods));
			groups.FocusedNode = publicMethods;
			ButtonEdit editor = (ButtonEdit)groups.RepositoryItemPopup.CreateEditor();
			EditorButton up = groups.RepositoryItemPopup.Buttons.Cast<EditorButton>().First(button => button.Kind == ButtonPredefines.Up);
			while (groups.Nodes.IndexOf(publicMethods) > 0)
				editor.PerformClick(up);
			page.CommitChanges(rule);
			service.SaveCodeCleanup();

			service.ResetCleanupRules();
			OrganizeMembersRule read = service.GetCleanupRules(ParserLanguageID.CSharp).OfType<OrganizeMembersRule>().First();
			LanguageElement file = new CSharp30Parser().ParseString("class C\n{\n  int count;\n  public void Run()\n  {\n  }\n}");
			string code = new CSharpCodeGen().GenerateCode(read.Apply(file));
			Assert.True(code.IndexOf("public void Run()") < code.IndexOf("int count;"), code);
		}

		static string Cleanup(CodeCleanupRuleBase rule, string code)
		{
			LanguageElement file = new CSharp30Parser().ParseString(code);
			return new CSharpCodeGen().GenerateCode(rule.Apply(file)).Replace("\r\n", "\n");
		}

		const string WithRegion = "class C\n{\n  #region Fields\n  string s = \"\";\n  int n;\n  #endregion\n  void Run()\n  {\n  }\n}";

		/// <summary>A rule that rewrites the file keeps its regions, around the members they held.</summary>
		[Fact]
		public void CleanupRule_KeepsTheRegionsOfTheFileItRewrites()
		{
			string code = Cleanup(new PrimitiveEmptyStringToStringEmpty(), WithRegion);
			System.Console.WriteLine("DBG[" + code + "]");
			Assert.Equal("class C\n{\n\t#region Fields\n\tstring s = string.Empty;\n\tint n;\n\t#endregion\n\tvoid Run()\n\t{\n\t}\n}", code.Trim());
		}

		/// <summary>Remove All Regions takes them out of the file's region tree: the file is written without them.</summary>
		[Fact]
		public void RemoveAllRegions_WritesTheFileWithoutItsRegions()
		{
			string code = Cleanup(new RemoveAllRegions(), WithRegion);
			System.Console.WriteLine("DBG[" + code + "]");
			Assert.DoesNotContain("region", code);
			Assert.Contains("int n;", code);
		}
	}
}
