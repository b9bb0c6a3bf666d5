using System;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// A loaded assembly: its file, identity and metadata (Reader; PEReader for method bodies and
	/// data), the resolver that finds what it references, and the builder of its items' names.
	/// </summary>
	public interface IAssemblyItem : IDisposable {
		string FilePath { get; }
		string Name { get; }
		string FullName { get; }
		string DisplayName { get; }
		Version Version { get; }
		string Culture { get; }
		byte[] PublicKeyOrToken { get; }
		bool HasMetadata { get; }
		MetadataReader Reader { get; }
		PEReader PEReader { get; }
		AssemblyDefinition Definition { get; }
		IAssemblyResolver Resolver { get; }
		DisplayTextBuilder NameBuilder { get; }
		/// <summary>Whether this is the runtime's core library (mscorlib, System.Private.CoreLib, netstandard, System.Runtime).</summary>
		bool IsMscorlib();
		string GetDirectory();
		string GetMscorlibFullName();
	}
}
