using System;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>
	/// An assembly's identity, from its name parts, a loaded assembly, a reference in another
	/// assembly's metadata, or the file of a stream. The assembly itself is loaded from the stream on
	/// first use (CreateAssemblyItem).
	/// </summary>
	public class AssemblyInfo : IAssemblyInfo {
		IAssemblyItem assembly;
		bool assemblyCreated;

		public AssemblyInfo(string assembly, string version, string culture, string publicKeyToken) {
			Name = assembly;
			Version parsed;
			Version = Version.TryParse(version ?? string.Empty, out parsed) ? parsed : null;
			Culture = NormalizeCulture(culture);
			PublicKeyToken = NormalizeToken(publicKeyToken);
		}
		public AssemblyInfo(IAssemblyItem assembly) {
			UpdateFromAssemblyItem(assembly);
		}
		public AssemblyInfo(AssemblyReference reference, MetadataReader reader) {
			Name = reader.GetString(reference.Name);
			Version = reference.Version;
			Culture = NormalizeCulture(reader.GetString(reference.Culture));
			byte[] keyOrToken = reader.GetBlobBytes(reference.PublicKeyOrToken);
			PublicKeyToken = ((reference.Flags & AssemblyFlags.PublicKey) != 0 ? keyOrToken.GetPublicKeyToken() : keyOrToken).AsString();
		}
		public AssemblyInfo(PEStream stream, IAssemblyInfo info) {
			Stream = stream;
			Path = stream?.Path;
			Name = info?.Name;
			Version = info?.Version;
			Culture = info?.Culture;
			PublicKeyToken = info?.PublicKeyOrToken.GetPublicKeyToken().AsString();
		}
		public AssemblyInfo(PEStream stream) {
			Stream = stream;
			Path = stream?.Path;
			try {
				stream.Stream.Position = 0;
				using (PEReader peReader = new PEReader(stream.Stream, PEStreamOptions.LeaveOpen)) {
					if (!peReader.HasMetadata) {
						Name = System.IO.Path.GetFileNameWithoutExtension(Path);
						return;
					}
					MetadataReader reader = peReader.GetMetadataReader();
					AssemblyName name = reader.GetAssemblyDefinition().GetAssemblyName();
					Name = name.Name;
					Version = name.Version;
					Culture = NormalizeCulture(name.CultureName);
					PublicKeyToken = name.GetPublicKeyToken().AsString();
				}
			} catch (Exception) {
				Name = System.IO.Path.GetFileNameWithoutExtension(Path);
			}
		}

		public IAssemblyResolver Resolver { get; set; }
		public PEStream Stream { get; private set; }
		public string Name { get; private set; }
		public Version Version { get; private set; }
		public string Culture { get; private set; }
		public string PublicKeyToken { get; private set; }
		public byte[] PublicKeyOrToken => ParseHex(PublicKeyToken);
		public string Path { get; private set; }
		public string DisplayName {
			get {
				if (Version == null)
					return Name;
				return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", Name, Version, string.IsNullOrEmpty(Culture) ? "neutral" : Culture,
					string.IsNullOrEmpty(PublicKeyToken) ? "null" : PublicKeyToken);
			}
		}
		public IAssemblyItem Assembly {
			get {
				if (assembly == null && !assemblyCreated) {
					assemblyCreated = true;
					assembly = CreateAssemblyItem();
				}
				return assembly;
			}
		}
		protected virtual IAssemblyItem CreateAssemblyItem() {
			return Stream == null ? null : AssemblyItem.FromStream(Resolver, Stream);
		}
		public bool Like(IAssemblyInfo other) {
			if (other == null || !string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase))
				return false;
			if (Version != null && other.Version != null && Version != other.Version)
				return false;
			if (!string.IsNullOrEmpty(Culture) && !string.IsNullOrEmpty(other.Culture) && !string.Equals(Culture, other.Culture, StringComparison.OrdinalIgnoreCase))
				return false;
			string otherToken = other.PublicKeyOrToken.GetPublicKeyToken().AsString();
			if (!string.IsNullOrEmpty(PublicKeyToken) && !string.IsNullOrEmpty(otherToken) && !string.Equals(PublicKeyToken, otherToken, StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		public void UpdateFromAssemblyItem(IAssemblyItem item) {
			if (item == null)
				return;
			assembly = item;
			assemblyCreated = true;
			Name = item.Name;
			Version = item.Version;
			Culture = NormalizeCulture(item.Culture);
			PublicKeyToken = item.PublicKeyOrToken.GetPublicKeyToken().AsString();
			Path = item.FilePath;
		}
		public override string ToString() {
			return DisplayName;
		}

		static byte[] ParseHex(string hex) {
			if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0)
				return new byte[0];
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return bytes;
		}
		static string NormalizeCulture(string culture) {
			return string.IsNullOrEmpty(culture) || string.Equals(culture, "neutral", StringComparison.OrdinalIgnoreCase) ? string.Empty : culture;
		}
		static string NormalizeToken(string token) {
			return string.IsNullOrEmpty(token) || string.Equals(token, "null", StringComparison.OrdinalIgnoreCase) ? string.Empty : token.ToLowerInvariant();
		}
	}
}
