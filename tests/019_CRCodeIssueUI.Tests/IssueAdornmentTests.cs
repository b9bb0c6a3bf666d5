using System;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class IssueAdornmentTests
	{
		// The code smell engine plug-in, made as the loader makes it over the started core of an IDE from VS2010 on, starts
		// the WPF issue UI; when the core's adornments decorate a code issue of the open document (as the editor's issue
		// decorator asks them), the UI paints it with an issue adornment in the left margin over the issue's range.
		[Fact]
		public void EnginePlugIn_PaintsAnIssueOverItsRange() {
			const string code = "class Cart {\n  private virtual int Total() { return 0; }\n}\n";
			ViewOutlineTests.StartEditor();
			// the drawing platform the IDE loads (GDI here): it registers its colour converter when loaded
			Assert.NotNull(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiColorConverter).Assembly);
			try {
				RefactoringTests.Editor.Open("Cart.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				// the IDE-version build of VSCore is not here: its manager is marked started with the menu manager it falls
				// back to (the engine puts its toggles on Solution Explorer's menus), as CodeIssueTests does
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
					try {
						CodeIssue issue = new CodeIssue(new CodeIssueProvider { ProviderName = "Virtual member cannot be private" },
							new SourceRange(2, 23, 2, 28), CodeIssueType.Error, "Virtual member cannot be private");
						// as the core's adornments raise it for the editor's issue decorator (their adornment engine is the WPF
						// editor's, which the test editor lacks)
						DecorateCodeIssueEventArgs args = new DecorateCodeIssueEventArgs(document, null, null, issue);
						typeof(EventNexus).GetMethod("OnDecorateCodeIssue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { this, args });
						AdornmentList margin = args.Adornments["CR_LeftMargin"];
						Assert.NotNull(margin);
						ViewIssueDocumentAdornment adornment = Assert.IsType<ViewIssueDocumentAdornment>(Assert.Single(margin));
						Assert.Equal(2, adornment.Start.Row);
						Assert.Equal(23, adornment.Start.Column);
						Assert.Equal(2, adornment.End.Row);
						Assert.Equal(28, adornment.End.Column);
					}
					finally {
						engine.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
