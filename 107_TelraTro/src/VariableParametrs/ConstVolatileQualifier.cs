/*
 * Records whether const and volatile are set, plus a source range. Both flags start false and the
 * range starts empty.
 */
namespace TelraTro.VariableParametrs {
	using System;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;

	using DevExpress.CodeRush.Core;

	public class ConstVolatileQualifier {
		public bool IsConst;
		public bool IsVolatile;
		public SourceRange Range = SourceRange.Empty;
		public ConstVolatileQualifier() {
			IsConst    = false;
			IsVolatile = false;
		}
	}
}
