namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>The XAML files of the solution's projects, read as documents.</summary>
	public interface IXamlLanguageServices {
		/// <summary>The file's document (read once, again after it changes); null when its text can't be had.</summary>
		XamlDocument GetXamlDocument(string filePath, string projectName);
		/// <summary>The project's XAML files; null when no project has that name.</summary>
		System.Threading.Tasks.Task<XamlProject> GetXamlProjectAsync(string projectName);
	}
}
