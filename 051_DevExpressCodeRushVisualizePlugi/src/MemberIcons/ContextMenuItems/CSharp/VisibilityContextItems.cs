/*
 * Supplies the C# set of member-icon context menu entries that change a member's declared
 * accessibility, with one exported class per keyword. Each entry sets only its Language, label,
 * menu Position and target Accessibility. Availability checks, the icon and the actual change all
 * come from the shared VisibilityContextItem base. Positions run from 20 to 24, Public to Private,
 * so the menu lists the keywords from widest to narrowest access.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.ContextMenu;
using DevExpress.CodeRush.Foundation.Accessibilities;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.ContextMenuItems.CSharp
{
    /// <summary>
    /// The "C#" string must match the menu context's ActiveLanguage exactly, or IsAvailable and
    /// Execute both filter out every entry below.
    /// </summary>
    abstract class VisibilityContextItemCSharp : VisibilityContextItem
    {
        protected override string Language { get { return "C#"; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityInternalItem : VisibilityContextItemCSharp
    {
        public override int Position { get { return 21; } }
        
        public override string DisplayName { get { return "Internal"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Internal; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityPrivateItem : VisibilityContextItemCSharp
    {
        public override int Position { get { return 24; } }
        
        public override string DisplayName { get { return "Private"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Private; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityProtectedOrInternalItem : VisibilityContextItemCSharp
    {
        /// <summary>
        /// Protected Internal sits at 22, between Internal at 21 and Protected at 23, and the
        /// Visual Basic Protected Friend item uses the same slot.
        /// </summary>
        public override int Position { get { return 22; } }
        
        public override string DisplayName { get { return "Protected Internal"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.ProtectedOrInternal; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityProtectedItem : VisibilityContextItemCSharp
    {
        public override int Position { get { return 23; } }
        
        public override string DisplayName { get { return "Protected"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Protected; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityPublicItem : VisibilityContextItemCSharp
    {
        public override int Position { get { return 20; } }
        
        public override string DisplayName { get { return "Public"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Public; } }
    }
}
