/*
 * A container suggested action that has only a display text, passes null as its second base
 * argument and reports no action sets.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    public class EmptySuggestedAction : CRContainerSuggestedAction {
        public EmptySuggestedAction(string text) : base(text, null) { }
        public override bool HasActionSets => false;
    }
}
