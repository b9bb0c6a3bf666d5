namespace Refactor_Resources
{
using System.Windows.Forms;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Extensions;
using ST = DevExpress.CodeRush.PlugInCore.StandardPlugIn;
using Refactor_Resources;
using DevExpress.CodeRush.VSCore;


/// <summary>
/// Extracts string into a resource file.
/// </summary>

partial class ExtractStringToResourcePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
{
}
}
