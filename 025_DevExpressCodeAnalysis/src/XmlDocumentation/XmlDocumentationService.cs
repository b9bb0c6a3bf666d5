using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.CodeAnalysis.XmlDocumentation {
	/// <summary>
	/// The documentation comments of compiled members (the decompiler program composes
	/// it by name): the XML documentation file beside an assembly (Name.xml), read once per file, gives a member's
	/// comment by its documentation id.
	/// </summary>
	[Export(typeof(IXmlDocumentationService))]
	public class XmlDocumentationService : IXmlDocumentationService {
		readonly ConcurrentDictionary<string, XDocument> files = new ConcurrentDictionary<string, XDocument>(StringComparer.OrdinalIgnoreCase);

		public string GetXmlDocComment(string documentationCommentId, string assemblyFilePath) {
			if (string.IsNullOrEmpty(documentationCommentId) || string.IsNullOrEmpty(assemblyFilePath))
				return null;
			XDocument document = files.GetOrAdd(Path.ChangeExtension(assemblyFilePath, ".xml"), Load);
			XElement member = document?.Root?.Element("members")?.Elements("member").FirstOrDefault(e => (string)e.Attribute("name") == documentationCommentId);
			return member == null ? null : string.Concat(member.Nodes());
		}
		static XDocument Load(string fileName) {
			try {
				return File.Exists(fileName) ? XDocument.Load(fileName) : null;
			} catch (Exception) {
				// A file that can't be read gives no comments.
				return null;
			}
		}
	}
}
