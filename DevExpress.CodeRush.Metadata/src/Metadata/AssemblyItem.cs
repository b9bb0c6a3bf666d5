using System;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// An assembly read from its file through System.Reflection.Metadata. A file with no metadata (a
	/// native image) loads with HasMetadata false. Dispose closes the file.
	/// </summary>
	public class AssemblyItem : IAssemblyItem {
		readonly PEStream stream;
		PEReader peReader;
		MetadataReader reader;
		DisplayTextBuilder nameBuilder;

		public AssemblyItem(IAssemblyResolver resolver, string path)
			: this(resolver, new PEStream(path, MetadataExt.OpenStream, resolver as IMetadataOptionProvider, 1000)) {
		}
		public AssemblyItem(IAssemblyResolver resolver, PEStream stream) {
			Resolver = resolver;
			this.stream = stream;
			FilePath = stream?.Path;
			Load();
		}
		public static IAssemblyItem FromStream(IAssemblyResolver resolver, PEStream stream) {
			return new AssemblyItem(resolver, stream);
		}
		public static IAssemblyItem FromStream(IAssemblyResolver resolver, string path) {
			return new AssemblyItem(resolver, path);
		}

		void Load() {
			try {
				Stream data = stream.Stream;
				data.Position = 0;
				peReader = new PEReader(data, PEStreamOptions.LeaveOpen);
				if (!peReader.HasMetadata)
					return;
				reader = peReader.GetMetadataReader();
				if (!reader.IsAssembly) {
					reader = null;
					return;
				}
				Definition = reader.GetAssemblyDefinition();
				Name = reader.GetString(Definition.Name);
				Version = Definition.Version;
				Culture = reader.GetString(Definition.Culture);
				PublicKeyOrToken = reader.GetBlobBytes(Definition.PublicKey);
			} catch (BadImageFormatException) {
				reader = null;
			} catch (IOException) {
				reader = null;
			}
			finally {
				if (Name == null)
					Name = Path.GetFileNameWithoutExtension(FilePath);
			}
		}

		public string FilePath { get; }
		public string Name { get; private set; }
		public Version Version { get; private set; }
		public string Culture { get; private set; }
		public byte[] PublicKeyOrToken { get; private set; } = new byte[0];
		public bool HasMetadata => reader != null;
		public MetadataReader Reader => reader;
		public PEReader PEReader => peReader;
		public AssemblyDefinition Definition { get; private set; }
		public IAssemblyResolver Resolver { get; }
		public DisplayTextBuilder NameBuilder => nameBuilder ?? (nameBuilder = new DisplayTextBuilder(this));
		public string FullName {
			get {
				if (!HasMetadata)
					return Name;
				return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", Name, Version, string.IsNullOrEmpty(Culture) ? "neutral" : Culture,
					PublicKeyOrToken.Length == 0 ? "null" : PublicKeyOrToken.GetPublicKeyToken().AsString());
			}
		}
		public virtual string DisplayName => Name;
		/// <summary>True for the core library (mscorlib, System.Private.CoreLib, netstandard, System.Runtime).</summary>
		public bool IsMscorlib() {
			return MetadataExt.IsMscorlibName(Name);
		}
		public string GetDirectory() {
			return string.IsNullOrEmpty(FilePath) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(FilePath));
		}
		/// <summary>The full name of the core library this assembly references (itself when it is one); null for none.</summary>
		public string GetMscorlibFullName() {
			if (IsMscorlib())
				return FullName;
			if (!HasMetadata)
				return null;
			foreach (AssemblyReferenceHandle handle in reader.AssemblyReferences) {
				AssemblyReference reference = reader.GetAssemblyReference(handle);
				string name = reader.GetString(reference.Name);
				if (name == "mscorlib" || name == "System.Private.CoreLib" || name == "netstandard" || name == "System.Runtime") {
					AssemblyName assemblyName = reference.GetAssemblyName();
					return assemblyName.FullName;
				}
			}
			return null;
		}
		public void Dispose() {
			peReader?.Dispose();
			peReader = null;
			reader = null;
			stream?.Dispose();
		}
		public override string ToString() {
			return FullName;
		}
	}
}
