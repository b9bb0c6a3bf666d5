using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>116's linked identifiers, which the refactorings link a name's places with, on C# open in the editor.</summary>
	public class LinkedIdentifierTests
	{
		[Fact]
		public void LinkSendsItsTextThroughItsAffixThenItsOutFormatter()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// the code style's name formats (FormatFieldName)
			StringRefactoringTests.CreateCodeStyle();
			EditorDocument document = Editor.Open("Links.cs", "class C\n{\n  int GetName;\n  int field;\n}");
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			EventNexus.OnDocumentActivated(text);
			ILinkedIdentifierList list = CodeRush.LinkedIdentifiers.GetStorage(text).NewList();
			ILinkedIdentifier getter = list.Add(new SourceRange(3, 7, 3, 14), string.Empty, "FormatFieldName");
			list.Add(new SourceRange(4, 7, 4, 12));
			// The affix takes the getter's prefix off the text going out; the field's format is made of what is left.
			getter.Affix = new LinkedIdentifierAffix(null, null) { LinkOutTextFunc = name => name.Substring(3) };

			getter.GetType().GetMethod("PropogateText").Invoke(getter, null);

			Assert.Equal("  int " + CodeRush.Strings.Get("FormatFieldName", "Name") + ";", document.Buffer.Lines[3]);
		}
	}
}
