/*
 * Two-valued result telling whether a check changed the active state.
 */
using DevExpress.Utils;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace ElmeLix {
	internal enum CheckActiveResult {
		ActiveStateChanged,
		ActiveStateNotChanged
	}
}
