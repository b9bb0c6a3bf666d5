/*
 * Roslyn metadata reference backed by an already opened PEStream. The metadata is built once in
 * the constructor from the start of the stream, which is left open for PEStream to own. Requests
 * for new properties return this same instance, and documentation comes from the default provider.
 */
using System.Collections.Immutable;
using System.IO;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Decompiler.Loader {
	public class PreLoadedAssemblyReference : PortableExecutableReference {
		Microsoft.CodeAnalysis.Metadata metadata;

		protected override DocumentationProvider CreateDocumentationProvider() {
			return DocumentationProvider.Default;
		}
		protected override Microsoft.CodeAnalysis.Metadata GetMetadataImpl() {
			return this.metadata;
		}
		protected override PortableExecutableReference WithPropertiesImpl(MetadataReferenceProperties properties) {
			return this;
		}
		public PreLoadedAssemblyReference(PEStream stream)
			: base(new MetadataReferenceProperties(MetadataImageKind.Assembly), null, null) {
			// Rewinds the stream, since earlier readers may have left its position past the
			// header.
			stream.Stream.Position = 0;
			this.metadata = AssemblyMetadata.CreateFromStream((Stream)stream.Stream, true);
		}
	}
}
