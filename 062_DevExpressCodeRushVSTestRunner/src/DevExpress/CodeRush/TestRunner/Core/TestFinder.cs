using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.TestRunner.Data;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>
	/// Finds the tests of a document from its project's compilation: the methods of its types (nested ones too) that
	/// carry a test attribute of NUnit, xUnit.net or MSTest (by name: the attribute's assembly need not be referenced)
	/// and are declared in that document.
	/// </summary>
	public static class TestFinder {
		static readonly HashSet<string> testAttributeNames = new HashSet<string>(StringComparer.Ordinal) {
			"Test", "TestCase", "TestCaseSource", "Theory", "Fact", "TestMethod", "DataTestMethod"
		};

		public static readonly SymbolDisplayFormat TypeNameFormat = SymbolDisplayFormat.CSharpErrorMessageFormat;

		static bool IsTestAttribute(AttributeData attribute) {
			string name = attribute.AttributeClass?.Name;
			if (string.IsNullOrEmpty(name))
				return false;
			if (name.EndsWith("Attribute", StringComparison.Ordinal))
				name = name.Substring(0, name.Length - "Attribute".Length);
			return testAttributeNames.Contains(name);
		}

		static IEnumerable<INamedTypeSymbol> GetTypes(INamespaceOrTypeSymbol container) {
			foreach (INamespaceOrTypeSymbol member in container.GetMembers().OfType<INamespaceOrTypeSymbol>()) {
				if (member is INamedTypeSymbol type)
					yield return type;
				foreach (INamedTypeSymbol nested in GetTypes(member))
					yield return nested;
			}
		}

		public static async Task<IReadOnlyList<TestInfo>> FindTestsAsync(Document document, CancellationToken cancellationToken = default(CancellationToken)) {
			var result = new List<TestInfo>();
			if (document == null || !document.SupportsSemanticModel)
				return result;
			SyntaxTree tree = await document.GetSyntaxTreeAsync(cancellationToken).ConfigureAwait(false);
			Compilation compilation = await document.Project.GetCompilationAsync(cancellationToken).ConfigureAwait(false);
			if (tree == null || compilation == null)
				return result;
			foreach (INamedTypeSymbol type in GetTypes(compilation.Assembly.GlobalNamespace)) {
				if (type.IsAbstract && !type.IsStatic || !type.Locations.Any(location => location.SourceTree == tree))
					continue;
				string instanceType = type.ToDisplayString(TypeNameFormat);
				foreach (IMethodSymbol method in type.GetMembers().OfType<IMethodSymbol>()) {
					Location location = method.Locations.FirstOrDefault(l => l.SourceTree == tree);
					if (location == null || method.MethodKind != MethodKind.Ordinary || !method.GetAttributes().Any(IsTestAttribute))
						continue;
					result.Add(new MemberTestInfo(document.Project.AssemblyName, document.FilePath, instanceType, method.Name, location.SourceSpan));
				}
			}
			return result;
		}
	}
}
