/*
 * Declares two callbacks that each hand back a Hashtable through an out parameter: one for
 * narrowing conversions and one for widening conversions between built-in types.
 */
using System.Collections;

namespace DevExpress.CodeRush.Core {
	#region GetBuiltInTypeNarrowingConversionTableEventHandler Event Arguments
	public delegate void GetBuiltInTypeNarrowingConversionTableEventHandler(out Hashtable conversionTable);
	#endregion
	#region GetBuiltInTypeWideningConversionTableEventHandler Event Arguments
	public delegate void GetBuiltInTypeWideningConversionTableEventHandler(out Hashtable conversionTable);
	#endregion
}
