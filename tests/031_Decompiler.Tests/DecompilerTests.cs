using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Decompiler.ViewModel.CSharp;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Decompiler.Syntax.CSharp;
using DevExpress.CodeRush.Decompiler.Syntax.VisualBasic;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace DevExpress.CodeRush.Decompiler.Tests {
	/// <summary>
	/// The decompiler program's job below its window: a method of an assembly is read and written
	/// as C#, as its view builder does (the method's syntax in a compilation unit, added to the
	/// builder's compilation, the builder's tree read back).
	/// </summary>
	public class DecompilerTests : IDisposable {
		const string Source = @"
namespace Sample {
	public class Shape { }
	public class Circle : Shape { }
	public static class Numbers {
		public static int SumOfEven(int[] values) {
			int sum = 0;
			for (int i = 0; i < values.Length; i++) {
				if (values[i] % 2 == 0)
					sum += values[i];
			}
			return sum;
		}
		public static string Sign(int value) {
			if (value > 0)
				return ""plus"";
			else if (value < 0)
				return ""minus"";
			return ""zero"";
		}
		public static int CountDown(int start) {
			int steps = 0;
			while (start > 0) {
				start = start / 2;
				steps++;
			}
			return steps;
		}
		public static int Twice(int value) {
			return CountDown(value) * 2;
		}
	}
	public static class Calls {
		public static bool EndsWithA(string text) {
			return text.EndsWith(""a"", System.StringComparison.Ordinal);
		}
		public static int AddOrReset(bool add, int x) {
			if (add)
				x += 2;
			else
				x = 3;
			return x;
		}
	}
}";
		readonly string directory;
		readonly string path;

		public DecompilerTests() {
			directory = Path.Combine(Path.GetTempPath(), "DecompilerTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			path = Path.Combine(directory, "Sample.dll");
			CSharpCompilation compilation = CSharpCompilation.Create("Sample", new[] { CSharpSyntaxTree.ParseText(Source) },
				new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));
			var result = compilation.Emit(path);
			Assert.True(result.Success, string.Join(Environment.NewLine, result.Diagnostics));
		}
		public void Dispose() {
			try {
				Directory.Delete(directory, true);
			} catch (IOException) {
			}
		}

		string Decompile(string methodName, bool visualBasic = false) {
			using (IAssemblyItem assembly = Metadata.AssemblyItem.FromStream(new AssemblyResolver { UseMemoryStreams = true }, path)) {
				MetadataReader reader = assembly.Reader;
				return Decompile(assembly, reader.MethodDefinitions.Single(h => reader.GetString(reader.GetMethodDefinition(h).Name) == methodName), visualBasic);
			}
		}
		static string Decompile(IAssemblyItem assembly, MethodDefinitionHandle handle, bool visualBasic = false) {
			// The view options the program starts with (DecompilerOptions' defaults), as its view builder copies them.
			SyntaxBuilder builder = visualBasic ? (SyntaxBuilder)new VisualBasicSyntaxBuilder(assembly, new Context()) : new CSharpSyntaxBuilder(assembly, new Context());
			builder.ErrorMessaging = ErrorMessaging.ExceptionCallStack;
			builder.ShowMembersWithBodyForType = true;
			builder.HideCompilerGeneratedCode = true;
			SyntaxNode node = builder.CompilationUnit(builder.BuildMethodDef(assembly.Reader.GetMethodDefinition(handle), handle));
			builder.AddSyntaxTree(node.SyntaxTree);
			builder.EndBuild();
			return builder.GetTree(0).ToString();
		}

		[Fact]
		public void AMethodWithALoopAndABranchIsWrittenAsCSharp() {
			string code = Decompile("SumOfEven");
			Assert.Contains("public static int SumOfEven(int[] values)", code);
			Assert.Matches(@"(for|while)\s*\(", code);
			Assert.Contains("if (", code);
			Assert.Contains("% 2", code);
			Assert.Contains("return ", code);
		}

		[Fact]
		public void LoopsAndReturningBranchesAreRebuiltFromTheirJumps() {
			string loop = Decompile("CountDown");
			Assert.Matches(@"while \(start > 0\)\s*\{\s*start /= 2;\s*\w+\+\+;\s*\}", loop);
			Assert.DoesNotContain("goto", loop);
			string branches = Decompile("Sign");
			Assert.Contains("return \"plus\";", branches);
			Assert.Contains("return \"minus\";", branches);
			Assert.Contains("return \"zero\";", branches);
			Assert.True(branches.IndexOf("> 0") < branches.IndexOf("\"plus\"") && branches.IndexOf("< 0") < branches.IndexOf("\"minus\"")
				&& branches.IndexOf("\"minus\"") < branches.IndexOf("\"zero\""), branches);
			Assert.DoesNotContain("goto", branches);
		}

		[Fact]
		public void ACallsArgumentsStayWithTheirParameters() {
			Assert.Contains("EndsWith(\"a\", StringComparison.Ordinal)", Decompile("EndsWithA"));
		}

		[Fact]
		public void ABranchWithACompoundAssignmentIsNotFoldedIntoAConditional() {
			Assert.Contains("x += 2;", Decompile("AddOrReset"));
		}

		[Fact]
		public void TheVisualBasicViewWritesTheSameMethodInVisualBasic() {
			string code = Decompile("CountDown", true);
			Assert.Contains("Public Shared Function CountDown(start As Integer) As Integer", code);
			Assert.Matches(@"While start > 0[\s\S]*End While", code);
			Assert.Contains("Return ", code);
			Assert.DoesNotContain("GoTo", code);
		}

		static IMetadataTreeListRow Child(IMetadataTreeListRow row, string displayName) {
			return ((IHasChildRows)row).Children.Single(child => child.DisplayName == displayName);
		}

		[Fact]
		public void TheLoaderListsTheTypesAndMembersOfAnAssemblyAndItsMethodIsDecompiled() {
			var loader = new AssemblyLoader { UseMemoryStreams = true };
			var loaded = new List<IAssemblyItem>();
			loader.LoadAssemblies += items => loaded.AddRange(items);
			loader.Load(path);
			var assembly = (IMetadataTreeListRow)Assert.Single(loaded);
			var rows = ((IHasChildRows)assembly).Children.Select(row => row.DisplayName).ToList();
			Assert.Equal("References", rows.First());
			Assert.Contains("Sample", rows);
			Assert.DoesNotContain("", rows);
			Assert.Contains("mscorlib", ((IHasChildRows)Child(assembly, "References")).Children.Select(row => row.DisplayName));
			var type = Child(Child(assembly, "Sample"), "Numbers");
			var members = ((IHasChildRows)type).Children;
			Assert.Equal(BaseTypeCollectorItem.NAME, members.First().DisplayName);
			Assert.Equal(new[] { "CountDown(int)", "Sign(int)", "SumOfEven(int[])", "Twice(int)" }, members.OfType<MethodDefItem>().Select(row => row.DisplayName));
			var method = (MethodDefItem)Child(type, "CountDown(int)");
			// The selected row is built as the window's C# view builds it, with the options its options view model gives (no host storage: the defaults).
			var view = (SyntaxBuilder)new CSharpViewBuilder(new OptionsViewModel()).Build(method);
			string code = view.GetTree(0).ToString();
			Assert.Contains("public static class Numbers", code);
			Assert.Matches(@"while \(start > 0\)", code);
			Assert.Same(assembly, Assert.Single(loader.LoadedAssemblies));
		}

		[Fact]
		public void APathOfHandlesIsBuiltAsTheMemberOnItsTop() {
			var loader = new AssemblyLoader { UseMemoryStreams = true };
			loader.Load(path);
			IAssemblyItem assembly = loader.LoadedAssemblies.Single();
			var handles = new MetadataPathBuilder(assembly).BuildPath("Sample.Numbers.CountDown");
			string code = ((SyntaxBuilder)new CSharpViewBuilder(new OptionsViewModel()).Build(assembly, handles)).GetTree(0).ToString();
			Assert.Matches(@"while \(start > 0\)", code);
			Assert.DoesNotContain("SumOfEven", code);
		}

		[Fact]
		public void TheProgramsViewModelShowsTheSelectedMethodDecompiledInItsCodeView() {
			// The program's own join: its view model's loader loads the assembly into the tree, the selected row is built
			// on the background by the current (C#) view builder and handed to the code view. The first start owns the
			// argument handoff: the program's Main serves it on an IPC channel, which Mono can't secure; here the served
			// object is set as CreateRemoteObject sets it, without the channel.
			typeof(ArgsRemoteObject).GetField("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new ArgsRemoteObject());
			var model = new DecompilerViewModel();
			try {
				model.AssemblyLoader.Load(path);
				var assembly = (IMetadataTreeListRow)Assert.Single(model.AssemblyTreeViewModel.RootRows);
				model.AssemblyTreeViewModel.SelectedRow = Child(Child(Child(assembly, "Sample"), "Numbers"), "CountDown(int)");
				model.WaitForCodeViewUpdated();
				string code = Assert.IsAssignableFrom<SyntaxBuilder>(model.CodeViewModel.Content).GetTree(0).ToString();
				Assert.Contains("public static int CountDown(int start)", code);
				Assert.Matches(@"while \(start > 0\)", code);
			} finally {
				model.AssemblyLoader.Unload(model.AssemblyLoader.LoadedAssemblies.ToList());
				model.Cleanup();
			}
		}

		[Fact]
		public void AnalyzingAMethodListsTheMethodsThatCallIt() {
			var loader = new AssemblyLoader { UseMemoryStreams = true };
			loader.Load(path);
			var assembly = (IMetadataTreeListRow)loader.LoadedAssemblies.Single();
			var method = Child(Child(Child(assembly, "Sample"), "Numbers"), "CountDown(int)");
			var analyze = (AnalyzedItemBase)((ISupportAnalyze)method).GetAnalyzeItem((IMetadataScopeProvider)loader.Resolver);
			analyze.StartCollecting().Wait();
			var usages = analyze.Children.OfType<MethodUsagesItem>().Single();
			usages.StartCollecting().Wait();
			Assert.Equal(new[] { "Twice(int)" }, usages.Children.Select(row => row.DisplayName));
		}

		[Fact]
		public void TheDerivedTypesOfATypeAreCollectedFromTheLoadedAssemblies() {
			var loader = new AssemblyLoader { UseMemoryStreams = true };
			loader.Load(path);
			var sample = Child((IMetadataTreeListRow)loader.LoadedAssemblies.Single(), "Sample");
			var shape = Child(sample, "Shape");
			var derived = ((IHasChildRows)shape).Children.OfType<DerivedTypeCollectorItem>().Single();
			derived.StartCollecting().Wait();
			Assert.Equal(new[] { "Circle" }, derived.Children.Select(row => row.DisplayName));
			var none = ((IHasChildRows)Child(sample, "Circle")).Children.OfType<DerivedTypeCollectorItem>().Single();
			none.StartCollecting().Wait();
			Assert.Empty(none.Children);
		}

		[Fact]
		public void AFileLoadedTwiceIsListedOnce() {
			var loader = new AssemblyLoader { UseMemoryStreams = true };
			var loaded = new List<IAssemblyItem>();
			loader.LoadAssemblies += items => loaded.AddRange(items);
			loader.Load(new[] { path, path });
			Assert.Single(loaded);
		}

		[Fact]
		public void AFileThatIsMissingIsListedAsAnAssemblyThatCantLoad() {
			var loader = new AssemblyLoader();
			var loaded = new List<IAssemblyItem>();
			loader.LoadAssemblies += items => loaded.AddRange(items);
			loader.Load(Path.Combine(directory, "Missing.dll"));
			var item = Assert.IsType<AssemblyLoadingErrorItem>(Assert.Single(loaded));
			Assert.Equal("Missing (can't load)", item.DisplayName);
			Assert.False(item.HasMetadata);
		}
	}
}
