using System.Collections;
using DevExpress.CodeRush.StructuralParser;


namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// GetVariableRemoveRangesEventHandler
	/// </summary>
#pragma warning disable 1591
	public delegate void GetVariableRemoveRangesEventHandler(Variable variable, ArrayList ranges);
#pragma warning restore 1591
}
