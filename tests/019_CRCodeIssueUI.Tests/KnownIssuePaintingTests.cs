using System;
using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class KnownIssuePaintingTests
	{
		// With the providers' and the code smell engine's plug-ins made as the loader makes them over the started core, the
		// provider the core's list gives finds the known issue of the C# file open in the editor (a private virtual member,
		// at its name), and the issue UI paints that issue with an adornment in the left margin over the member's name.
		[Fact]
		public void KnownIssueOfTheOpenFile_IsPaintedOverItsElement() {
			const string code = "class Cart {\n  private virtual int Total() { return 0; }\n}\n";
			ViewOutlineTests.StartEditor();
			Assert.NotNull(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiColorConverter).Assembly);
			try {
				RefactoringTests.Editor.Open("PrivateVirtual.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				SourceFile file = Assert.IsAssignableFrom<SourceFile>(document.FileNode);
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeIssueProviders providers = new CodeIssueProviders())
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
					try {
						CodeIssueProvider provider = CodeIssueProviderList.Get("Virtual member cannot be private");
						CodeIssue issue = Assert.Single(new List<CodeIssue>(provider.GetCodeIssues(file)));
						Method member = Assert.IsAssignableFrom<Method>(file.FindChildByName("Cart").FindChildByName("Total"));
						Assert.Equal(member.NameRange, issue.Range);

						DecorateCodeIssueEventArgs args = new DecorateCodeIssueEventArgs(document, null, null, issue);
						typeof(EventNexus).GetMethod("OnDecorateCodeIssue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { this, args });
						ViewIssueDocumentAdornment adornment = Assert.IsType<ViewIssueDocumentAdornment>(Assert.Single(args.Adornments["CR_LeftMargin"]));
						Assert.Equal(member.NameRange.Start.Line, adornment.Start.Row);
						Assert.Equal(member.NameRange.Start.Offset, adornment.Start.Column);
						Assert.Equal(member.NameRange.End.Line, adornment.End.Row);
						Assert.Equal(member.NameRange.End.Offset, adornment.End.Column);
					}
					finally {
						engine.FinalizePlugIn();
						providers.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
