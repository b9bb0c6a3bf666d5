using System.Reflection;
using CR_CamelCaseNav;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Action = DevExpress.CodeRush.Core.Action;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The camel-case actions of CR_CamelCaseNav, run on C# open in the editor (095's test editor over the core).</summary>
	public class CamelCaseNavTests
	{
		static Action ActionOf(CamelCaseNavPlugIn plugIn, string field)
		{
			return (Action)typeof(CamelCaseNavPlugIn).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
		}

		[Fact]
		public void CamelCaseRightAndLeft_StepOverOneHumpOfTheIdentifierAtTheCaret()
		{
			EditorDocument document = NavigationEditor.Document;
			CamelCaseNavPlugIn plugIn = new CamelCaseNavPlugIn();
			document.SetCaret(3, 7);

			ActionOf(plugIn, "actCamelCaseRight").DoExecute();
			Assert.Equal(12, CodeRush.Caret.Offset);
			ActionOf(plugIn, "actCamelCaseRight").DoExecute();
			Assert.Equal(17, CodeRush.Caret.Offset);
			ActionOf(plugIn, "actCamelCaseLeft").DoExecute();
			Assert.Equal(12, CodeRush.Caret.Offset);
			Assert.Equal(3, CodeRush.Caret.Line);
		}
	}
}
