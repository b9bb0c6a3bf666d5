using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CR_DecompilerUI;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.StandAlone;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class DecompilerTreeTests {
		const string Source = @"namespace Samples {
	public class Calculator {
		public int Larger(int a, int b) {
			if (a > b)
				return a;
			return b;
		}
	}
	public interface IShape {
		double Area();
	}
}";

		const string ExtensionsSource = @"namespace Samples {
	public class Shape { }
	public class ShapeList { }
	public static class Extensions {
		public static int Total(this ShapeList list) { return 0; }
	}
}";

		class Initiator : IAnalyzeInitiator {
			readonly IAssemblyInfo _Assembly;
			public Initiator(IAssemblyInfo assembly) { _Assembly = assembly; }
			public void SelectObject(IMetaDataInfo info) { }
			public IEnumerable<IAssemblyInfo> GetAssemblyInfos() { return new[] { _Assembly }; }
			public IMetaDataInfo GetResolvedInfo(IMetaDataInfo unresolvedInfo, string assemblyPath) { return null; }
		}

		static string BuildAssembly(string source = Source) {
			string path = Path.Combine(Path.GetTempPath(), "005tests-" + Guid.NewGuid().ToString("N") + ".dll");
			CSharpCompilation compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(path),
				new[] { CSharpSyntaxTree.ParseText(source) },
				new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
					MetadataReference.CreateFromFile(typeof(System.Runtime.CompilerServices.ExtensionAttribute).Assembly.Location) },
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));
			Assert.True(compilation.Emit(path).Success);
			return path;
		}

		static CR_DecompilerUI.TreeNode Child(CR_DecompilerUI.TreeNode node, Func<string, bool> name) {
			return node.Children.FirstOrDefault(n => n != null && name(n.Name));
		}

		[Fact]
		public void TreeOfALoadedAssemblyListsItsTypesAndShowsAMethodDecompiled() {
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
			string path = BuildAssembly();
			try {
				// As the window's loader loads an assembly: the item reads it and builds its tree.
				AssemblyItem item = new AssemblyItem(path);
				item.Load();
				CR_DecompilerUI.TreeNode samples = Child(item.Tree, name => name == "Samples");
				Assert.NotNull(samples);
				Assert.Equal(new[] { "Calculator", "IShape" }, samples.Children.Select(n => n.Name));

				CR_DecompilerUI.TreeNode larger = Child(Child(samples, name => name == "Calculator"), name => name.Contains("Larger"));
				Assert.NotNull(larger);
				ElementsCache cache;
				Method method = Assert.IsType<Method>(larger.GetLanguageElement(ParserLanguageID.CSharp, new InstructionProcessor(), out cache));
				Assert.Equal("Larger", method.Name);
				// The body compares the parameters and returns one of them.
				Assert.Contains(method.Nodes.Cast<LanguageElement>(), e => e is If || e is Return);
				// Its signature keeps the compiled method's parameters in the code the code browser is given.
				string code = CodeGenFactory.CreateCodeGen(ParserLanguageID.CSharp).GenerateCode(method);
				Assert.Contains("Larger(int a, int b)", code);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
				File.Delete(path);
			}
		}

		[Fact]
		public void ExtendedByListsOnlyTheExtensionsOfTheChosenType() {
			string path = BuildAssembly(ExtensionsSource);
			try {
				AssemblyItem item = new AssemblyItem(path);
				item.Load();
				CR_DecompilerUI.TreeNode samples = Child(item.Tree, name => name == "Samples");
				ExtendedByAnalyzer analyzer = new ExtendedByAnalyzer(new Initiator(item.Assembly));
				Assert.Single(analyzer.Analyze(Child(samples, name => name == "ShapeList")));
				// Shape's name is only the beginning of ShapeList's.
				Assert.Empty(analyzer.Analyze(Child(samples, name => name == "Shape")));
			}
			finally {
				File.Delete(path);
			}
		}

		[Fact]
		public void FindingTheInfoOfANamespaceElementFindsNone() {
			string path = BuildAssembly();
			try {
				AssemblyItem item = new AssemblyItem(path);
				item.Load();
				Assert.Null(item.FindAppropriateInfo(new Namespace("Samples")));
			}
			finally {
				File.Delete(path);
			}
		}
	}
}
