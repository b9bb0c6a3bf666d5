/*
 * Declares the public TargetType enum with seven values, from Parameters to Statements; its
 * default value is Parameters, the first member.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Debug = System.Diagnostics.Debug;

namespace CR_ForEach {
	public enum TargetType {
		Parameters,
		Locals,
		Fields,
		Members,
		AllElements,
		Other,
		Statements
	}
}
