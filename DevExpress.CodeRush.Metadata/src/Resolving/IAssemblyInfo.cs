using System;

namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>The identity of an assembly (name, version, culture, public key token) and, once loaded, the assembly.</summary>
	public interface IAssemblyInfo {
		string Name { get; }
		Version Version { get; }
		string Culture { get; }
		/// <summary>The public key, or its token, as the identity gives it.</summary>
		byte[] PublicKeyOrToken { get; }
		/// <summary>The assembly's full name ("Name, Version=..., Culture=..., PublicKeyToken=...").</summary>
		string DisplayName { get; }
		string Path { get; }
		IAssemblyItem Assembly { get; }
		/// <summary>True when the other identity names this assembly: the same name, and the same version, culture and token where both give one.</summary>
		bool Like(IAssemblyInfo other);
		void UpdateFromAssemblyItem(IAssemblyItem item);
	}
}
