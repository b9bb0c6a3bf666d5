using System;
using System.Reflection;
using CR_ClickIdentifer;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The Ctrl+click navigation of CR_ClickIdentifer, on C# open in the editor.</summary>
	public class ClickIdentifierTests
	{
		static object Call(ClickIdentifierPlugIn plugIn, string method, params object[] args)
		{
			foreach (MethodInfo candidate in typeof(ClickIdentifierPlugIn).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
				if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
					return candidate.Invoke(plugIn, args);
			throw new MissingMethodException(method);
		}

		[Fact]
		public void ClickOnAReference_JumpsToTheDeclarationOfItsLocal()
		{
			EditorDocument document = NavigationEditor.Document;
			ClickIdentifierPlugIn plugIn = new ClickIdentifierPlugIn();
			document.SetCaret(1, 1);
			// the element under the mouse, as the plug-in finds it, and its declaration
			LanguageElement reference = CodeRush.Source.GetNodeAt(new SourcePoint(7, 11));
			Assert.Equal("first", reference.Name);
			Assert.True((bool)Call(plugIn, "SetElementAtCursorDeclaration", reference));
			typeof(ClickIdentifierPlugIn).GetField("_ElementAtCursor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugIn, reference);

			Call(plugIn, "ExecuteNavigation");
			// the local's name where it is declared is selected
			Assert.Equal(6, CodeRush.Caret.Line);
			Assert.Equal("first", CodeRush.Selection.Text);

			// the declaration's own name links to nothing
			Assert.False((bool)Call(plugIn, "SetElementAtCursorDeclaration", CodeRush.Source.GetNodeAt(new SourcePoint(6, 10))));
		}
	}
}
