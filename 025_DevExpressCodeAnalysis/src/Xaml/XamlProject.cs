using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>The XAML files of one project of the solution, read as documents.</summary>
	public class XamlProject {
		readonly IXamlLanguageServices services;
		readonly HashSet<string> filePaths;

		public XamlProject(IXamlLanguageServices services, string name, IEnumerable<string> filePaths) {
			this.services = services;
			Name = name;
			this.filePaths = new HashSet<string>(filePaths ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
		}
		public string Name { get; }
		/// <summary>The document of the file when it is a XAML file of the project, else null.</summary>
		public XamlDocument GetDocument(string filePath) {
			if (string.IsNullOrEmpty(filePath) || !filePaths.Contains(filePath))
				return null;
			return services.GetXamlDocument(filePath, Name);
		}
	}
}
