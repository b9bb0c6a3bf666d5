using Microsoft.CodeAnalysis.Text;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class DocumentExt {
		public static Task<string> GetLanguage(this Document document) => Task.FromResult(document?.Project?.Language);
		public static string GetLanguageSync(this Document document) => document?.Project?.Language;
		public static SyntaxNode GetSyntaxRootSync(this Document document) => document?.GetSyntaxRootAsync().WaitForResult();
		public static SemanticModel GetSemanticModelSync(this Document document) => document?.GetSemanticModelAsync().WaitForResult();
		public static SourceText GetTextSync(this Document document) => document?.GetTextAsync().WaitForResult();

		static readonly string[] codeBehindMarkups = { ".xaml", ".aspx", ".ascx", ".asax", ".ashx", ".asmx", ".master", ".svc" };
		/// <summary>Whether the document is the code behind a markup file (Page.xaml.cs, Default.aspx.vb, ...).</summary>
		public static bool IsCodeBehind(this Document document) {
			string name = Path.GetFileNameWithoutExtension(document?.FilePath ?? document?.Name ?? string.Empty);
			string markup = Path.GetExtension(name);
			return !string.IsNullOrEmpty(markup) && codeBehindMarkups.Contains(markup, StringComparer.OrdinalIgnoreCase);
		}
	}

	public static class FilePathExt {
		static readonly string[] generatedSuffixes = { ".designer", ".generated", ".g", ".g.i", ".AssemblyAttributes", ".AssemblyInfo" };
		/// <summary>Whether the path names a file that a tool generates (Form1.Designer.cs, Page.g.cs, ...).</summary>
		public static bool IsGeneratedFile(this string filePath) {
			if(string.IsNullOrEmpty(filePath))
				return false;
			string name = Path.GetFileNameWithoutExtension(filePath);
			if(name.StartsWith("TemporaryGeneratedFile_", StringComparison.OrdinalIgnoreCase))
				return true;
			return generatedSuffixes.Any(suffix => name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
		}
	}
}
