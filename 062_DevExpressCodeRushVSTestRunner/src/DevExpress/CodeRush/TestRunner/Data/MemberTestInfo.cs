using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TestRunner.Data {
	/// <summary>A test method: the type that runs it (InstanceType, the full name of the declaring type) and its name.</summary>
	public class MemberTestInfo : TestInfo {
		public MemberTestInfo(string assemblyName, string filePath, string instanceType, string name, TextSpan span)
			: base(assemblyName, filePath, name, span) {
			InstanceType = instanceType;
		}

		public string InstanceType { get; }
		public override string Key => InstanceType + "." + Name;

		public override ISymbol FindSymbol(Document document) {
			if (document == null || !document.TryGetSemanticModel(out SemanticModel model))
				model = document?.GetSemanticModelAsync().Result;
			if (model == null)
				return null;
			return model.Compilation.GetSymbolsWithName(Name, SymbolFilter.Member)
				.OfType<IMethodSymbol>()
				.FirstOrDefault(method => method.ContainingType.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat) == InstanceType);
		}
	}
}
