/*
 * Wraps a project, a source file and a type declaration in TestItem, so a test destination can
 * stand for an existing element or, when built with null, one not created yet. TestProject
 * resolves its language extension from the project's language on each access, and TestType adds
 * two settable reference counters.
 */
#region Using Directives


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

#endregion

namespace CR_DebuggerVisualizer
{
	internal class TestProject : TestItem<ProjectElement>
	{
		public TestProject(ProjectElement item) : base(item)
		{}

		public LanguageExtensionBase Language { get { return CodeRush.Language.GetLanguageExtension(Existing.Language); } }
	}

	internal class TestFile : TestItem<SourceFile>
	{
		public TestFile(SourceFile item) : base(item)
		{}
	}

	internal class TestType : TestItem<TypeDeclaration>
	{
		public TestType(TypeDeclaration item) : base(item)
		{}

		public int FieldReferences { get; set; }
		public int LocalReferences { get; set; }
	}
}
