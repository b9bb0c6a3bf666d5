using System.Reflection;
using CR_ExpressionFocus;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Action = DevExpress.CodeRush.Core.Action;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The expression focus actions of CR_ExpressionFocus, run on C# open in the editor.</summary>
	public class ExpressionFocusTests
	{
		static void Run(ExpressionFocusPlugIn plugIn, string field)
		{
			((Action)typeof(ExpressionFocusPlugIn).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn)).DoExecute();
		}

		[Fact]
		public void ExpressionFocusNextAndPrev_SelectTheFollowingAndThePrecedingExpression()
		{
			EditorDocument document = NavigationEditor.Document;
			ExpressionFocusPlugIn plugIn = new ExpressionFocusPlugIn();
			document.SetCaret(6, 16);

			Run(plugIn, "actExpressionFocusNext");
			Assert.Equal("1", CodeRush.Selection.Text);
			Run(plugIn, "actExpressionFocusNext");
			Assert.Equal("first", CodeRush.Selection.Text);
			Assert.Equal(7, CodeRush.Caret.Line);
			Run(plugIn, "actExpressionFocusPrev");
			Assert.Equal("1", CodeRush.Selection.Text);
			Assert.Equal(6, CodeRush.Caret.Line);
		}
	}
}
