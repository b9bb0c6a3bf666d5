using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Metadata.Pdb {
	/// <summary>
	/// The debug information of an assembly from the portable PDB beside it (&lt;name&gt;.pdb): the
	/// names its locals had in the source. A missing PDB, or one of the older Windows format, gives
	/// no names.
	/// </summary>
	public class PdbHelper {
		readonly string pdbPath;
		MetadataReader reader;
		bool read;
		public PdbHelper(string assemblyFilePath) {
			pdbPath = string.IsNullOrEmpty(assemblyFilePath) ? null : Path.ChangeExtension(assemblyFilePath, ".pdb");
		}
		MetadataReader Reader {
			get {
				if (read)
					return reader;
				read = true;
				if (pdbPath == null || !File.Exists(pdbPath))
					return null;
				try {
					var stream = new MemoryStream(File.ReadAllBytes(pdbPath));
					reader = MetadataReaderProvider.FromPortablePdbStream(stream).GetMetadataReader();
				} catch (System.BadImageFormatException) {
					reader = null;
				}
				return reader;
			}
		}
		/// <summary>The source names of a method's locals by their slot index; null when the PDB gives none.</summary>
		public Dictionary<int, string> GetLocalVariablesNamesMap(MethodDefinitionHandle method) {
			if (Reader == null || method.IsNil)
				return null;
			var result = new Dictionary<int, string>();
			foreach (LocalScopeHandle scopeHandle in Reader.GetLocalScopes(method)) {
				foreach (LocalVariableHandle variableHandle in Reader.GetLocalScope(scopeHandle).GetLocalVariables()) {
					LocalVariable variable = Reader.GetLocalVariable(variableHandle);
					if ((variable.Attributes & LocalVariableAttributes.DebuggerHidden) == 0 && !result.ContainsKey(variable.Index))
						result.Add(variable.Index, Reader.GetString(variable.Name));
				}
			}
			return result;
		}
	}
}
