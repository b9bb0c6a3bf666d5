using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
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

		[Fact]
		public void CoreTypeInitializersProvider_ServesTheStoredInitializersOfAType_WhenTheyAreOn() {
			Core.Start();
			TypeInitializers color = new TypeInitializers();
			color.Name = "System.Drawing.Color";
			color.Add("Color.Empty");
			TypeInitializersCollection stored = new TypeInitializersCollection();
			stored.Add(color);
			stored.UseTypeInitializers = true;
			using (DecoupledStorage storage = OptTypeInitializers.Storage) {
				storage.LanguageID = "CSharp";
				stored.Save(storage);
			}
			CoreTypeInitializersProvider plugIn = new CoreTypeInitializersProvider();
			try {
				List<string> found = CodeRush.TypeInitializers.GetTypeInitializers(new TypeReferenceExpression("System.Drawing.Color"), "CSharp");
				Assert.Equal(new[] { "Color.Empty" }, found);
				Assert.Empty(CodeRush.TypeInitializers.GetTypeInitializers(new TypeReferenceExpression("System.Drawing.Point"), "CSharp"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}
	}
}
