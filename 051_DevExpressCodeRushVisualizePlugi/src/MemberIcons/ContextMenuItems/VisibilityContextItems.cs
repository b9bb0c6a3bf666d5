/*
 * Defines the shared behaviour of the accessibility-changing entries in the member-icon context
 * menu, plus the Visual Basic set of those entries. IsAvailable filters by menu type and language
 * and picks a glyph for the selected symbol as it would look with the entry's accessibility. It
 * shows the entry only when that accessibility is supported and differs from the current one.
 * Execute repeats the same filter, asks the accessibility service for the changed solution and
 * hands it to the context to apply. The C# and Visual Basic subclasses share positions 20 to 24,
 * and the Language check keeps only one set active for a document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.ContextMenu;
using DevExpress.CodeRush.Foundation.Accessibilities;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.ContextMenuItems
{
    abstract class VisibilityContextItem : IContextMenuItem
    {        
        [Import]
        private IGlyphService GlyphService { get; set; }

        [Import]
        internal IAccessibilityService AccessibilityService { get; set; }

        /// <summary>
        /// Does nothing for a null context, another menu type or a language other than this
        /// entry's. Otherwise the context must be a MemberIconMenuContext, because it is cast
        /// without a type check.
        /// </summary>
        public async Task Execute(IMenuContext context)
        {
            if (context == null 
                || context.MenuType != ContextMenuType.MemberIconContextMenu
                || Language != context.ActiveLanguage)
            {
                return;
            }

            var solution = (MemberIconMenuContext)context;
            // ConfigureAwait(true) keeps TryApplyChanges on the calling thread.
            context.TryApplyChanges(await AccessibilityService.ChangeAccessibility(solution.AccessibilityContext, Accessibility).ConfigureAwait(true));
        }

        public Task<bool> IsAvailable(IMenuContext context)
        {
            if(context == null 
                || context.MenuType != ContextMenuType.MemberIconContextMenu
                || Language != context.ActiveLanguage)
            {
                return Task.FromResult(false);
            }

            // Documents in the project named MetadataAsSourceProject never get these entries.
            if (context.Document?.Project?.Name == "MetadataAsSourceProject")
            {
                return Task.FromResult(false);
            }

            // The glyph is computed as a side effect of the availability check, so Image reflects
            // the most recent IsAvailable call. It is set even when the method then returns false.
            image = null;

            IconKind iK = context.SelectedSymbol.GetIconKind(Accessibility);
            image = GlyphService.GetGlyph(iK);

            MemberIconMenuContext providerContext = (MemberIconMenuContext)context;
            // For example, on a member declared Public the Public entry returns false, while
            // Private returns true only if the symbol's SupportedAccessibilities contains Private.
            return Task.FromResult(
                providerContext?.AccessibilityInfo?.SupportedAccessibilities.Contains(Accessibility) == true
                && Accessibility != providerContext.AccessibilityContext.Symbol.DeclaredAccessibility);
        }
        
        ImageSource image;
        public virtual ImageSource Image { get { return image; } }
        
        /// <summary>
        /// Null means the entry has no submenu.
        /// </summary>
        public IEnumerable<IContextMenuItem> SubItems { get { return null; } }
        
        public virtual bool PutSeparatorBefore { get { return false; } }

        protected abstract string Language { get; }
        public abstract Microsoft.CodeAnalysis.Accessibility Accessibility { get; }
        public abstract string DisplayName { get; }
        public abstract int Position { get; }
    }
}
namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.ContextMenuItems.VisualBasic 
{ 
    /// <summary>
    /// These are the Visual Basic counterparts of the C# entries, matched against the "Visual
    /// Basic" language name. Friend and Protected Friend take the Internal and Protected Internal
    /// slots at 21 and 22.
    /// </summary>
    abstract class VisibilityContextItemVisualBasic : VisibilityContextItem
    {
        protected override string Language { get { return "Visual Basic"; } }
    }
    
    [Export(typeof(IContextMenuItem))]
    class VisibilityFriendItem : VisibilityContextItemVisualBasic
    {
        public override int Position { get { return 21; } }
        
        public override string DisplayName { get { return "Friend"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Friend; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityPrivateItem : VisibilityContextItemVisualBasic
    {
        public override int Position { get { return 24; } }
        
        public override string DisplayName { get { return "Private"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Private; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityProtectedOrFriendItem : VisibilityContextItemVisualBasic
    {
        public override int Position { get { return 22; } }
        
        public override string DisplayName { get { return "Protected Friend"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.ProtectedOrFriend; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityProtectedItem : VisibilityContextItemVisualBasic
    {
        public override int Position { get { return 23; } }
        
        public override string DisplayName { get { return "Protected"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Protected; } }
    }

    [Export(typeof(IContextMenuItem))]
    class VisibilityPublicItem : VisibilityContextItemVisualBasic
    {
        public override int Position { get { return 20; } }
        
        public override string DisplayName { get { return "Public"; } }

        public override Microsoft.CodeAnalysis.Accessibility Accessibility { get { return Microsoft.CodeAnalysis.Accessibility.Public; } }
    }
}
