using DevExpress.CodeRush.Core;
using ObreRio;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class W78Tests {
		[Fact]
		public void CoreListProviders_ServesTheStoredListsOfALanguageByTheirTemplateVariable() {
			Core.Start();
			DynamicList types = new DynamicList();
			types.DisplayName = "Types";
			types.TemplateVariable = "Type";
			types.Add("sb", "System.Text.StringBuilder");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Add(types);
			using (DecoupledStorage storage = OptDynamicLists.Storage) {
				storage.LanguageID = "CSharp";
				lists.Save(storage);
			}
			CoreListProviders plugIn = new CoreListProviders();
			try {
				DynamicListCollection found = CodeRush.DynamicLists.Get("Core Lists", "Type", "CSharp");
				Assert.Single(found);
				Assert.Equal("Types", found[0].DisplayName);
				Assert.Empty(CodeRush.DynamicLists.Get("Core Lists", "Variable", "CSharp"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}
	}
}
