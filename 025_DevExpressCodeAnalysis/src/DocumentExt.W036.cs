using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class DocumentExt {
		public static SyntaxTree GetSyntaxTreeSync(this Document document) => document?.GetSyntaxTreeAsync().WaitForResult();
	}
}
