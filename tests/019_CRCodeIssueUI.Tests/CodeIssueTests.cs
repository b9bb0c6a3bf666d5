using System;
using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class CodeIssueTests
	{
		const string Code =
			"class Cart {\n" +
			"  // Adds the totl of the items to the sum\n" +
			"  int Add(bool b, int sum) {\n" +
			"    if (b) { sum++; }\n" +
			"    else { }\n" +
			"    return sum;\n" +
			"  }\n" +
			"  private virtual int Total() { return 0; }\n" +
			"}\n";

		static SourceFile Parse() {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(Code);
			file.Name = "/src/Cart.cs";
			return file;
		}

		// The virtual-member-cannot-be-private searcher, run for its provider over a parsed file, reports the member at
		// its name (and not the other, non-virtual method);
		// the suppression list the engine keeps (by provider and scope location) holds it as suppressed in
		// that file only, until it is enabled again.
		[Fact]
		public void PrivateVirtualMember_IsReportedAtItsName_AndSuppressedPerFile() {
			SourceFile file = Parse();
			CodeIssueProvider provider = new CodeIssueProvider { ProviderName = "Virtual member cannot be private" };
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(provider, file);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
			try {
				new VirtualMemberCannotBePrivateSearcher().CheckCodeIssues(ea);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
			}

			CodeIssue issue = Assert.Single(ea.Issues);
			Assert.Equal(new SourceRange(8, 23, 8, 28), issue.Range);
			Assert.Equal("Virtual member cannot be private", issue.Message);

			string here = FileScope("Cart.cs"), elsewhere = FileScope("Order.cs");
			ProviderSuppressionList suppressions = new ProviderSuppressionList();
			suppressions.Suppress(provider.ProviderName, here);
			Assert.True(suppressions.IsSuppressed(provider.ProviderName, here));
			Assert.False(suppressions.IsSuppressed(provider.ProviderName, elsewhere));
			Assert.False(suppressions.IsSuppressed("Redundant finally block", here));
			suppressions.Enable(provider.ProviderName, here);
			Assert.False(suppressions.IsSuppressed(provider.ProviderName, here));
		}

		// The code issue providers' plug-in, made as the loader makes it, registers its providers with the core; the
		// core's provider list hands out the one it asks for, which takes C# (not XAML) and, asked for the issues of a
		// parsed file, reports the static abstract class at its name through the searcher the plug-in wrapped it with.
		[Fact]
		public void LoadedProvidersPlugIn_ReportsAStaticAbstractClass_WhenTheCoreAsksItsProvider() {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString("static abstract class Cart { }\nstatic class Order { }\n");
			file.Name = "/src/Cart.cs";
			// Made as the loader makes it: the designer's part sets the plug-in up (its EndInit runs InitializePlugIn).
			using (CodeIssueProviders plugIn = new CodeIssueProviders()) {
				try {
					CodeIssueProvider provider = CodeIssueProviderList.Get("Static class cannot be abstract");
					Assert.True(provider.IsLanguageSupported("CSharp"));
					Assert.False(provider.IsLanguageSupported("XAML"));
					ParserServicesManager.Instance.Register(LanguageID.CSharp);
					List<CodeIssue> issues;
					try {
						issues = new List<CodeIssue>(provider.GetCodeIssues(file));
					}
					finally {
						ParserServicesManager.Instance.UnRegister();
					}
					CodeIssue issue = Assert.Single(issues);
					Assert.Equal(new SourceRange(1, 23, 1, 27), issue.Range);
					Assert.Equal("Static class cannot be abstract", issue.Message);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		// The plug-ins made as the loader makes them: the providers', the suppression plug-in and the code smell engine,
		// which registers with the core. The provider the core's list gives reports the private virtual member of a parsed
		// file at its name; where a SuppressMessage attribute names that provider on the member, the searcher asks the
		// core, the core asks the engine plug-in, its suppression engine finds the attribute, and nothing is reported.
		[Fact]
		public void SuppressionThroughTheEnginePlugIn_HidesTheProvidersIssue() {
			SourceFile file = Parse();
			// as the IDE core starts: its menus (the engine puts its toggles on Solution Explorer's), then the core
			// (the IDE-version build of VSCore with its solution and menu managers is not here: the manager is marked
			// started without it, with the menu manager it falls back to when that build doesn't load)
			Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
			DevExpress.CodeRush.VSCore.Manager.Initialize(CoreTests.Core.Dte);
			FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
			state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
			manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
			CoreTests.Core.Start();
			using (CodeIssueProviders providers = new CodeIssueProviders())
			using (IssueSuppressionPlugIn suppression = new IssueSuppressionPlugIn())
			using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
				ParserServicesManager.Instance.Register(LanguageID.CSharp);
				try {
					CodeIssueProvider provider = CodeIssueProviderList.Get("Virtual member cannot be private");
					CodeIssue issue = Assert.Single(provider.GetCodeIssues(file));
					Assert.Equal(new SourceRange(8, 23, 8, 28), issue.Range);

					// the same member, suppressed for this provider by the attribute the engine reads
					SourceFile suppressed = (SourceFile)new CSharp30Parser().ParseString(Code.Replace("  private virtual",
						"  [SuppressMessage(\"CodeRush\", \"Virtual member cannot be private\")] private virtual"));
					suppressed.Name = "/src/Cart.cs";
					Assert.Empty(provider.GetCodeIssues(suppressed));
				}
				finally {
					ParserServicesManager.Instance.UnRegister();
					engine.FinalizePlugIn();
					suppression.FinalizePlugIn();
					providers.FinalizePlugIn();
					CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
				}
			}
		}

		static List<CodeIssue> Check(BaseCodeIssueSearcher searcher, string code, string fileName) {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(code);
			file.Name = fileName;
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new CodeIssueProvider(), file);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
			try {
				searcher.CheckCodeIssues(ea);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
			}
			return new List<CodeIssue>(ea.Issues);
		}

		// A type parameter that no type reference of its declaration names (parameter, return, field or argument
		// types) is reported at its name; one used only as a type argument (List<U>) is not.
		[Fact]
		public void UnusedTypeParameter_IsReportedAtItsName_UsedOnesAreNot() {
			const string code =
				"class Box<T, U> {\n" +
				"  System.Collections.Generic.List<U> items;\n" +
				"  V Get<V, W>(V value) { return value; }\n" +
				"}\n";
			List<CodeIssue> issues = Check(new UnusedTypeParameterSearcher(), code, "/src/Box.cs");
			Assert.Equal(new[] { new SourceRange(1, 11, 1, 12), new SourceRange(3, 12, 3, 13) }, issues.ConvertAll(i => i.Range));
		}

		// The only type of a file is reported when it is named unlike the file (Form1.Designer.cs goes with Form1);
		// of several types, those not named like the file can move to files of their own.
		[Fact]
		public void TypeNamesAgainstTheFileName() {
			Assert.Single(Check(new TypeNameDoesNotCorrespondToFileNameSearcher(), "class Cart { }", "/src/Order.cs"));
			Assert.Empty(Check(new TypeNameDoesNotCorrespondToFileNameSearcher(), "namespace N { partial class Cart { } }", "/src/Cart.Designer.cs"));
			Assert.Empty(Check(new TypeNameDoesNotCorrespondToFileNameSearcher(), "class Cart { } class Order { }", "/src/Order.cs"));
			CodeIssue moved = Assert.Single(Check(new TypeCanBeMovedToSeparateFileSearcher(), "class Cart { class Line { } }\nclass Order { }", "/src/Order.cs"));
			Assert.Equal(new SourceRange(1, 7, 1, 11), moved.Range);
		}

		// An override whose visibility differs from the member it overrides (found through the resolver) is reported at
		// its name; one that keeps it is not.
		[Fact]
		public void OverrideChangingAccessRights_IsReportedAtItsName() {
			const string code =
				"class Base { public virtual void Run() { } protected virtual void Stop() { } }\n" +
				"class Derived : Base { protected override void Run() { } protected override void Stop() { } }\n";
			CodeIssue issue = Assert.Single(Check(new OverrideMemberCannotChangeAccessRightsSearcher(), code, "/src/Base.cs"));
			Assert.Equal(new SourceRange(2, 48, 2, 51), issue.Range);
		}

		// A class whose base class has only constructors with parameters is reported when it declares no constructor or
		// one that calls the base without arguments; one passing arguments to the base is not.
		[Fact]
		public void BaseTypeConstructorsNotImplemented_IsReportedAtTheClassName() {
			const string code =
				"class Base { public Base(int size) { } }\n" +
				"class Empty : Base { }\n" +
				"class Sized : Base { public Sized() : base(1) { } }\n";
			CodeIssue issue = Assert.Single(Check(new BaseTypeConstructorsAreNotImplementedSearcher(), code, "/src/Base.cs"));
			Assert.Equal(new SourceRange(2, 7, 2, 12), issue.Range);
			// the class that calls the base with arguments can still declare the base's constructor
			CodeIssue hint = Assert.Single(Check(new CanImplementBaseTypeConstructorsSearcher(), code, "/src/Base.cs"));
			Assert.Equal(new SourceRange(3, 7, 3, 12), hint.Range);
		}

		// A constructor that calls a virtual member of its own class, unqualified or through this, is reported at its name, in
		// an abstract class too; one that calls it only on another instance is not, whatever the class's other methods call.
		[Fact]
		public void VirtualCallInConstructor_IsReportedForCallsOnItsOwnInstance() {
			const string code =
				"abstract class Shape { protected Shape() { Draw(); } protected virtual void Draw() { } }\n" +
				"class Node { Node(Node other) { other.Draw(); } public virtual void Draw() { } void Redraw() { this.Draw(); } }\n";
			CodeIssue issue = Assert.Single(Check(new VirtualMemberCallInConstructorSearcher(), code, "/src/Shape.cs"));
			Assert.Equal(new SourceRange(1, 34, 1, 39), issue.Range);
		}

		static string FileScope(string name) {
			ScopeLocation location = new ScopeLocation();
			location.Add(new FileScopeNode { Name = name });
			return location.GetLocationString();
		}
	}
}
