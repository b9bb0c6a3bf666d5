#pragma warning disable 1591

namespace Refactor_AnonymousTypes {
	using System.Windows.Forms;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;

}
