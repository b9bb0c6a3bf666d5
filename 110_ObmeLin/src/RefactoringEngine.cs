/*
 * Declares two internal enums with two values each, one for shortcut conflicts and one for feature
 * execution.
 */
namespace ObmeLin
{
    using System.Windows.Forms;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.StructuralParser;

    enum ConflictShortcutsMode
    {
        VSShortcuts,
        DXShortcuts
    }

    enum FeaturesMode
    {
        AllowExecuting,
        PreventExecuting
    }
}
