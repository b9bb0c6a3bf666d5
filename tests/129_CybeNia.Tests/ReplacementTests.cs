using System.Linq;
using CybeNia;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace CybeNia.Tests
{
	// A rename's replacements: the declaration's change is applied at once (silent), the
	// reference's waits for the user's confirmation (prompt); the engine applies each set apart.
	public class ReplacementTests
	{
		static LanguageElement Find(LanguageElement root, string name, LanguageElementType type)
		{
			if (root.Name == name && root.ElementType == type)
				return root;
			foreach (LanguageElement child in root.Nodes.OfType<LanguageElement>().Concat(root.DetailNodes.OfType<LanguageElement>()))
			{
				LanguageElement found = Find(child, name, type);
				if (found != null)
					return found;
			}
			return null;
		}
		static FileChangeCollection Change(LanguageElement target, string text)
		{
			FileChangeCollection changes = new FileChangeCollection();
			changes.Add(new FileChange(target.FileNode.Name, target.NameRange, text));
			return changes;
		}

		[Fact]
		public void SilentChangesApplyAtOnce_PromptedOnesWaitForConfirmation()
		{
			SourceFile file = new SourceFile("/src/cart.cs");
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			using (SourceStringReader reader = new SourceStringReader("class Cart {\n  int total;\n  int Sum() { return total; }\n}\n"))
				new CSharp30Parser().Parse(context, reader);
			LanguageElement declaration = Find(file, "total", LanguageElementType.Variable);
			LanguageElement reference = Find(file, "total", LanguageElementType.ElementReferenceExpression);
			ReplacementsInfo info = new ReplacementsInfo();
			info.AddReplacements(declaration, Change(declaration, "sum"), true);
			info.AddReplacements(reference, Change(reference, "sum"));

			FileChangeCollection silent = info.GetChanges(ReplacementSet.Silent);
			FileChangeCollection prompted = info.GetChanges(ReplacementSet.Prompt);

			Assert.Equal(1, silent.Count);
			Assert.Equal(declaration.NameRange, silent[0].Range);
			Assert.Equal(1, prompted.Count);
			Assert.Equal(reference.NameRange, prompted[0].Range);
			Assert.Equal(2, info.GetChanges(ReplacementSet.All).Count);
			Assert.Equal("1 change in 1 file", info.GetPromptStatisticMessage());
		}

		// A replacements tree that a window made but never started (no node cache, no visualizer).
		[Fact]
		public void ATreeNeverStarted_IsDisposed()
		{
			new ReplacementsTree().Dispose();
		}
	}
}
