using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// One use of a preprocessor macro: the range of the use and of the macro's name in it, what
	/// it expands to, and the file and name range of the macro's definition.
	/// </summary>
	[Serializable]
	public class MacroInfo {
		public MacroInfo(SourceRange macroFullRange, string macroDefinitionFilePath) {
			MacroFullRange = macroFullRange;
			MacroDefinitionFilePath = macroDefinitionFilePath;
		}

		public SourceRange MacroFullRange { get; set; }
		public SourceRange MacroNameRange { get; set; }
		public string MacroDefinitionFilePath { get; set; }
		public SourceRange MacroDefinitionNameRange { get; set; }
		public string MacroExpansion { get; set; }
	}

	/// <summary>
	/// The macro uses of a file, by the range they were found at.
	/// </summary>
	[Serializable]
	public class MacroInfoCollection : Dictionary<SourceRange, MacroInfo> {
		/// <summary>Adds the uses of another collection (a use at the same range is replaced).</summary>
		public void AddRange(MacroInfoCollection uses) {
			if (uses == null)
				return;
			foreach (KeyValuePair<SourceRange, MacroInfo> use in uses)
				this[use.Key] = use.Value;
		}
		/// <summary>True when the range lies whole inside the range of one macro use.</summary>
		public bool ContainsFullRange(SourceRange range) {
			foreach (SourceRange macroRange in Keys)
				if (macroRange.Contains(range))
					return true;
			return false;
		}
	}
}
