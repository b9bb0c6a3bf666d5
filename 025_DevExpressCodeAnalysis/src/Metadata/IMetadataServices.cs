using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Metadata {
	/// <summary>The engine's metadata services (the decompiler's assemblies); the references window holds it for them.</summary>
	public interface IMetadataServices {
	}
	/// <summary>Which parts of a symbol's decompiled source are written.</summary>
	[Flags]
	public enum DecompileOptions {
		None = 0,
		ShowBodyForType = 1,
		Bodies = ShowBodyForType,
		WrapToNamespace = 2,
		HideParents = 4,
		ShowAssemblyInfo = 8,
		ShowMemberFullName = 16,
		ShowDecompilationInfo = 32,
		All = ShowBodyForType | WrapToNamespace | HideParents | ShowAssemblyInfo | ShowMemberFullName | ShowDecompilationInfo
	}
	/// <summary>The decompiler: a symbol of a referenced assembly as source of a language, with the span of its declaration.</summary>
	public interface IDecompileServices {
		SyntaxTree Decompile(ISymbol symbol, string language, DecompileOptions options, out TextSpan span, string assemblyFilePath = null);
	}
	/// <summary>Makes a document of the solution that holds a symbol's source, and the span of its declaration there.</summary>
	public interface ISymbolDocumentGenerator {
		Document GenerateDocument(ISymbol symbol, bool withBody, out TextSpan span);
	}
}
