using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SolutionExt {
		/// <summary>The solution's first document of the file (a file linked into several projects has several); null when none.</summary>
		public static Document GetDocument(this Solution solution, string filePath) {
			if (solution == null || string.IsNullOrEmpty(filePath))
				return null;
			DocumentId id = solution.GetDocumentIdsWithFilePath(filePath).FirstOrDefault();
			return id == null ? null : solution.GetDocument(id);
		}
	}
}
