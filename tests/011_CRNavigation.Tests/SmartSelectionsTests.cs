using System;
using System.Reflection;
using System.Windows.Forms;
using CR_SmartSelections;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The smart copy and comment toggle of CR_SmartSelections, on C# open in the editor.</summary>
	public class SmartSelectionsTests
	{
		/// <summary>Edit.Copy as the IDE's command sink hands it to the plug-in's CommandExecuting handler.</summary>
		static void Copy(SmartSelections plugIn)
		{
			CommandExecutingEventArgs ea = (CommandExecutingEventArgs)Activator.CreateInstance(typeof(CommandExecutingEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null,
				new object[] { "{5EFC7975-14BC-11CF-9B2B-00AA00573819}", 15, null, null, false }, null);
			// the test editor has no command name mapping: the name is set as it maps
			typeof(CommandEventArgs).GetField("_CommandName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ea, "Edit.Copy");
			typeof(SmartSelections).GetMethod("SmartSelections_CommandExecuting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { ea });
		}

		[Fact]
		public void SmartCopy_WithoutSelection_SelectsTheMethodWhoseStartHoldsTheCaret()
		{
			EditorDocument document = NavigationEditor.Document;
			SmartSelections plugIn = new SmartSelections();
			// the document finds its view through the text manager, as in the IDE
			IdeObject views = new IdeObject(typeof(IVsEnumTextViews))
				.On("GetCount", args => { args[0] = 1u; return VSConstants.S_OK; })
				.On("Next", args => { ((IVsTextView[])args[1])[0] = document.View.Get<IVsTextView>(); args[2] = 1u; return VSConstants.S_OK; });
			((IdeObject)typeof(Editor).GetField("_TextManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
				.On("EnumViews", args => { args[1] = views.Get<IVsEnumTextViews>(); return VSConstants.S_OK; });
			// the copy's action hint points at the caret on the screen: the view's window is a control
			using (Control window = new Control())
			{
				document.View.On("GetWindowHandle", args => window.Handle);
				document.SetCaret(4, 3);

				Copy(plugIn);
				document.View.Handlers.Remove("GetWindowHandle");
			}
			Assert.Contains("void M()", CodeRush.Selection.Text);
			Assert.Contains("Call(first, 2);", CodeRush.Selection.Text);
			Assert.DoesNotContain("orderTotalCount", CodeRush.Selection.Text);
		}

		[Fact]
		public void CommentToggle_UncommentsLinesAroundAnIndentedBlankLine()
		{
			EditorDocument navigation = NavigationEditor.Document;
			EditorDocument document = Editor.Open("Uncomment.cs", "class U\n{\n    //int a;\n        \n    //int b;\n}");
			try
			{
				document.Select(3, 1, 5, 13);
				// the toggle's steps after the source control check, which asks the IDE's source control
				SmartSelections plugIn = new SmartSelections();
				object context = typeof(SmartSelections).GetMethod("GetSmartCommentContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { CodeRush.Selection.Text });
				typeof(SmartSelections).GetMethod("UncommentSelection", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { CodeRush.TextViews.Active.Selection, context });
				Assert.Equal("class U\r\n{\r\n    int a;\r\n        \r\n    int b;\r\n}", document.Text);
			}
			finally
			{
				Editor.Activate(navigation);
			}
		}
	}
}
