using System.Reflection.PortableExecutable;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>The processor an assembly is built for, from its PE and CLI headers; None when it has no headers.</summary>
	public enum AssemblyArchitecture {
		None,
		AnyCPU,
		AnyCPU32BitPreferred,
		X86,
		X64,
		IA64,
		Arm,
		Arm64,
	}

	public static partial class MetadataExt {
		public static AssemblyArchitecture GetArchitecture(this IAssemblyItem assembly) {
			PEHeaders headers = assembly?.PEReader?.PEHeaders;
			if (headers?.CorHeader == null)
				return AssemblyArchitecture.None;
			CorFlags flags = headers.CorHeader.Flags;
			switch (headers.CoffHeader.Machine) {
				case Machine.Amd64: return AssemblyArchitecture.X64;
				case Machine.IA64: return AssemblyArchitecture.IA64;
				case Machine.Arm:
				case Machine.ArmThumb2: return AssemblyArchitecture.Arm;
				case (Machine)0xAA64: return AssemblyArchitecture.Arm64;
				case Machine.I386:
					if ((flags & CorFlags.Requires32Bit) != 0)
						return (flags & CorFlags.Prefers32Bit) != 0 ? AssemblyArchitecture.AnyCPU32BitPreferred : AssemblyArchitecture.X86;
					return AssemblyArchitecture.AnyCPU;
			}
			return AssemblyArchitecture.None;
		}
	}
}
