using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class IssueAdornmentHintTests
	{
		// The issue UI's hint: the code smell engine plug-in, made as the loader makes it, paints an issue of the open C#
		// document (IssueAdornmentTests); when the mouse enters the issue's adornment in the view, the hint service, once the mouse
		// stays, opens the document issue hint at the mouse, captioned with the issue's kind (an error, by the name the
		// code gives it) and message over the code of its range, and closes it when asked.
		[Fact]
		public void IssueAdornment_ShowsTheIssuesHintWhenTheMouseStays() {
			const string code = "class Cart {\n  private virtual int Total() { return 0; }\n}\n";
			ViewOutlineTests.StartEditor();
			// the IDE's editor font, which the hint's code view takes (the test's font and colour storage names none)
			CR_DebuggerVisualizer.Tests.FontStorage.Serve();
			typeof(VSSettingsServices).GetField("_Font", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CodeRush.VSSettings, new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10));
			Assert.NotNull(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiColorConverter).Assembly);
			try {
				RefactoringTests.Editor.Open("HintCart.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
					try {
						CodeIssue issue = new CodeIssue(new CodeIssueProvider { ProviderName = "Virtual member cannot be private", DefaultIssueType = CodeIssueType.Error },
							new SourceRange(2, 23, 2, 28), CodeIssueType.Error, "Virtual member cannot be private");
						DecorateCodeIssueEventArgs args = new DecorateCodeIssueEventArgs(document, null, null, issue);
						typeof(EventNexus).GetMethod("OnDecorateCodeIssue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { this, args });
						ViewIssueDocumentAdornment marker = Assert.IsType<ViewIssueDocumentAdornment>(Assert.Single(args.Adornments["CR_LeftMargin"]));
						// its adornment for the view, as the view's adornment engine makes it (the test editor has no engine to bind it)
						ViewIssueViewAdornment adornment = Assert.IsType<ViewIssueViewAdornment>(typeof(ViewIssueDocumentAdornment)
							.GetMethod("NewAdornment", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(marker, new object[] { "Issue", null }));
						adornment.OnMouseEnter(null);
						Stopwatch wait = Stopwatch.StartNew();
						while (!adornment.HintIsActive && wait.ElapsedMilliseconds < 10000)
							Application.DoEvents();
						Assert.True(adornment.HintIsActive, "no hint opened");
						Assert.Same(issue, adornment.HintTarget);
						ViewIssueHint hint = (ViewIssueHint)typeof(ViewIssueViewAdornment).GetField("_ViewIssueHint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adornment);
						Assert.True(hint.IsActive, "the hint is not shown");
						Assert.Equal(hint.Bounds, adornment.HintBounds);
						Assert.Equal("Error - Virtual member cannot be private", (string)typeof(DocumentIssueHint).GetMethod("GetHintCaption", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hint, null));
						Assert.Equal("Total", typeof(DocumentIssueHint).GetField("_IssueCode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hint));
						CodeRush.Hints.CloseEditorHint();
						Assert.False(adornment.HintIsActive);
						Assert.True(hint.IsDisposed || !hint.Visible, "hint still shown");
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
