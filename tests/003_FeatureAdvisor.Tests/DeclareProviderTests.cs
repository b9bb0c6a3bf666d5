using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The declare providers (CodeHelper's users) and create method stub, as the core asks them, on C# open in the editor.</summary>
	public class DeclareProviderTests
	{
		static bool _Started;
		static ContentProvider Provider(string name)
		{
			CodeProviderTests.Start();
			if (!_Started)
			{
				_Started = true;
				InversionAndCreationProviderTests.StartExpansionEngine();
				// the providers ask the source tree resolver (133) whether a name is declared
				if (!DevExpress.CodeRush.StructuralParser.ParserServices.HasSourceTreeResolver)
					new DX_SourceTreeResolver.SourceTreeResolverPlugIn().InitializePlugIn();
				new Code_Declare.DeclareLocalPlugIn();
				// declare type offers nothing before the solution is parsed (its InitializePlugIn listens for that)
				new Code_Declare.DeclareTypePlugIn().InitializePlugIn();
				EventNexus.OnSolutionParsed();
				new Code_Declare.CreateMethodStubPlugIn();
				new Code_Creation.AddFieldInitializationPlugIn();
				new CR_CreateCode_All.CR_Implements.ImplementsPlugIn();
			}
			return CodeRush.CodeMod.Get(name) ?? CodeRush.Refactoring.Get(name) as ContentProvider;
		}
		static RefactoringAvailability Availability(ContentProvider provider)
		{
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static ContentProvider At(string providerName, string fileName, string code, int line, int column, out EditorDocument document)
		{
			ContentProvider provider = Provider(providerName);
			Assert.NotNull(provider);
			document = Editor.Open(fileName, code);
			document.SetCaret(line, column);
			return provider;
		}

		[Fact]
		public void DeclareLocal_DeclaresTheAssignedName()
		{
			EditorDocument document;
			ContentProvider provider = At("Declare Local", "DeclareLocal.cs", "class L\n{\n  void M()\n  {\n    count = 5;\n  }\n}", 5, 6, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			Assert.Contains("count = 5;", document.Code);
			Assert.Contains("int count", document.Code);
		}

		[Fact]
		public void DeclareClass_IsOfferedOnAnUndeclaredType_NotOnADeclaredOne()
		{
			EditorDocument document;
			ContentProvider provider = At("Declare Class", "DeclareClass.cs", "class C\n{\n  void M()\n  {\n    object a = new Widget();\n    object b = new C();\n  }\n}", 5, 22, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			document.SetCaret(6, 21);
			Assert.NotEqual(RefactoringAvailability.Available, Availability(provider));
		}

		[Fact]
		public void DeclareProperty_IsOfferedOnAnUndeclaredQualifiedName()
		{
			EditorDocument document;
			ContentProvider provider = At("Declare Property", "DeclareProperty.cs", "class S\n{\n  void M()\n  {\n    this.Size = 1;\n    M();\n  }\n}", 5, 11, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			document.SetCaret(6, 5);
			Assert.NotEqual(RefactoringAvailability.Available, Availability(provider));
		}

		[Fact]
		public void AddInitialization_IsOfferedOnAFieldOfAClassWithAConstructor_NotWithoutOne()
		{
			EditorDocument document;
			ContentProvider provider = At("Add Initialization", "AddInit.cs", "class A\n{\n  int count;\n  public A(int c)\n  {\n  }\n}\nclass D\n{\n  int sum;\n}", 3, 8, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			document.SetCaret(10, 8);
			Assert.NotEqual(RefactoringAvailability.Available, Availability(provider));
		}

		[Fact]
		public void ImplementIEquatable_WritesTheEqualsOverloadsTheEqualityOperatorAndGetHashCode()
		{
			EditorDocument document;
			ContentProvider provider = At("Implement IEquatable", "Equatable.cs", "class P\n{\n  int x;\n}", 1, 8, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			Assert.Contains("public override bool Equals(object obj)", document.Code);
			Assert.Contains("class P : IEquatable<P>", document.Code);
			Assert.Contains("public bool Equals(P other)", document.Code);
			Assert.Contains("public override int GetHashCode()", document.Code);
			Assert.Contains("public static bool operator ==(P first, P second)", document.Code);
		}
	}
}
