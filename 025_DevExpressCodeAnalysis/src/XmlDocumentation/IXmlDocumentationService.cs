namespace DevExpress.CodeAnalysis.XmlDocumentation {
	/// <summary>The documentation comments of compiled members, read from the XML file beside their assembly.</summary>
	public interface IXmlDocumentationService {
		/// <summary>The comment of a member by its documentation id ("M:N.T.M(System.Int32)"); null when there is none.</summary>
		string GetXmlDocComment(string documentationCommentId, string assemblyFilePath);
	}
}
