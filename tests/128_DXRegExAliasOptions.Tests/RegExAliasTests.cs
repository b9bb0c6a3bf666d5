using DevExpress.CodeRush.Core;
using DX_RegExAliasOptions;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class RegExAliasTests {
		static void Store(string category, string page, string name, string value, string description) {
			RegExAliasLanguages languages = new RegExAliasLanguages(category, page);
			languages[string.Empty].Clear();
			languages[string.Empty].Add(name, value, description);
			languages.Store();
		}

		[Fact]
		public void PlugInRegistersTheEngineWithTheStoredUserAndSystemAliases() {
			Core.Start();
			Store(OptRegExAliases.GetCategory(), OptRegExAliases.GetPageName(), "Word", "%Letters%\\d", "");
			Store(OptRegExSystemAliases.GetCategory(), OptRegExSystemAliases.GetPageName(), "Letters", "[a-z]+", "letters only");
			// The designer's EndInit initializes the plug-in, which loads the aliases and registers.
			RegExPlugIn plugIn = new RegExPlugIn();
			try {
				Assert.Equal("[a-z]+\\d", CodeRush.RegEx.ReplaceRegexAliases("%Word%"));
				Assert.True(CodeRush.RegEx.IsMatch("abc1", "^%Word%$"));
				// The engine hands out the user and the system aliases each by its own getter.
				Assert.Equal("%Letters%\\d", CodeRush.RegEx.GetAliases(string.Empty)["Word"].Value);
				Assert.Equal("[a-z]+", CodeRush.RegEx.GetSystemAliases(string.Empty)["Letters"].Value);
				// The help pages: a known alias shows its value, an unknown one says so.
				RegExDoc doc = new RegExDoc(plugIn);
				Assert.Contains("[a-z]+", doc.GetRegExDoc("Letters"));
				Assert.Contains("Alias Nothing is not found.", doc.GetRegExDoc("Nothing"));
				Assert.Contains("letters only", doc.GetAllSystemRegExDoc());
				Assert.DoesNotContain("letters only", doc.GetAllUserRegExDoc());
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void PageShowsAndStoresTheAliasesOfItsOwnPage() {
			Core.Start();
			Store(OptRegExAliases.GetCategory(), OptRegExAliases.GetPageName(), "Number", "\\d+", "");
			Store(OptRegExSystemAliases.GetCategory(), OptRegExSystemAliases.GetPageName(), "Letters", "[a-z]+", "");
			using (OptRegExSystemAliases page = new OptRegExSystemAliases()) {
				Assert.Equal("Regular Expression Aliases (System)", page.Title);
				page.OnPreparePage(string.Empty);
				System.Windows.Forms.DataGridView grid = (System.Windows.Forms.DataGridView)page.Controls["grdAliases"];
				Assert.Equal("Letters", grid.Rows[0].Cells[0].Value);
				grid.Rows.Add("Upper", "[A-Z]+", "capitals");
				bool close = true;
				page.OnCommitChanges(ref close);
			}
			AliasCollection system = new RegExAliasLanguages(OptRegExSystemAliases.GetCategory(), OptRegExSystemAliases.GetPageName())[string.Empty];
			Assert.Equal(2, system.Count);
			Assert.Equal("[A-Z]+", system["Upper"].Value);
			Assert.Equal("capitals", system["Upper"].Description);
			AliasCollection user = new RegExAliasLanguages(OptRegExAliases.GetCategory(), OptRegExAliases.GetPageName())[string.Empty];
			Assert.Single(user.GetAllKeys());
		}
	}
}
