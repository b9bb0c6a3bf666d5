using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>What the references search asks of a location found in source.</summary>
	public static class LocationReferenceExt {
		static readonly string[] generatedSuffixes = { ".g.cs", ".g.i.cs", ".generated.cs", ".designer.cs", ".g.vb", ".g.i.vb", ".generated.vb", ".designer.vb" };

		/// <summary>Whether the location is in a file a tool generates (by its name: *.g.cs, *.Designer.cs, ...).</summary>
		public static bool IsInGeneratedFile(this Location location) {
			string fileName = Path.GetFileName(location?.SourceTree?.FilePath ?? string.Empty);
			return fileName.StartsWith("TemporaryGeneratedFile_", StringComparison.OrdinalIgnoreCase)
				|| generatedSuffixes.Any(suffix => fileName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
		}
		/// <summary>Whether the location is in a designer file (*.Designer.cs or *.Designer.vb).</summary>
		public static bool IsInDesignerFile(this Location location) {
			string fileName = location?.SourceTree?.FilePath ?? string.Empty;
			return fileName.EndsWith(".designer.cs", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".designer.vb", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>Every document of every project of the solution.</summary>
		public static System.Collections.Generic.IEnumerable<Document> GetAllDocuments(this Solution solution) {
			return solution.Projects.SelectMany(p => p.Documents);
		}
		/// <summary>The token at the start of the location's span (a default token for a location not in source).</summary>
		public static async Task<SyntaxToken> ToToken(this Location location, CancellationToken cancellationToken = default(CancellationToken)) {
			if (location == null || !location.IsInSource)
				return default(SyntaxToken);
			SyntaxNode root = await location.SourceTree.GetRootAsync(cancellationToken).ConfigureAwait(false);
			return root.FindToken(location.SourceSpan.Start);
		}
	}
}
