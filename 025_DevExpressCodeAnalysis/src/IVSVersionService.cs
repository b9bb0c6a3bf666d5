using System;

namespace DevExpress.CodeAnalysis {
	/// <summary>The running IDE's version, and the options of the features that differ by it.</summary>
	public interface IVSVersionService {
		/// <summary>The IDE's version, or null when it can't be read.</summary>
		Version GetVersion();
		/// <summary>The exported options made for the running IDE's version, or null.</summary>
		IVSVersionOptionsService GetVSVersionOptions();
	}

	/// <summary>Options that hold for one version of the IDE (exported once per version).</summary>
	public interface IVSVersionOptionsService {
		Version VSVersion { get; }
	}
}
