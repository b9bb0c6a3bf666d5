using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
    /// <summary>Where a directive stands among the members the rule moves (for FullBrokeMember's calls).</summary>
    internal partial class FullChecker {
        /// <summary>
        /// Finds the innermost element the rule sorts (file, namespace, type) around the directive, and the
        /// code children before and after it there. The directive is held by the formatting after the child
        /// before it (BeforeEnd of that child), or after the container's start where no child is before it
        /// (AfterStart of the container): that element is cut and followed. after is the child after the
        /// directive, or the container where none is (afterIsCodeChild false). A directive inside a member
        /// stands among its tokens (BetweenTokens): false.
        /// </summary>
        private bool GetFrom(PreprocessorDirective simple, out TokenPosition position, out LanguageElement follow, out LanguageElement cut, out LanguageElement after, out bool afterIsCodeChild) {
            LanguageElement container = _File;
            position = TokenPosition.BetweenTokens;
            follow = cut = after = null;
            afterIsCodeChild = false;
            if (simple == null || container == null)
                return false;
            SourcePoint point = simple.Range.Start;
            while (true) {
                LanguageElement previous = null;
                LanguageElement next = null;
                LanguageElement inside = null;
                foreach (object node in container.Nodes) {
                    LanguageElement child = node as LanguageElement;
                    if (child == null || child is SupportElement)
                        continue;
                    if (child.Range.End <= point)
                        previous = child;
                    else if (child.Range.Start > point) {
                        next = child;
                        break;
                    } else {
                        inside = child;
                        break;
                    }
                }
                if (inside != null) {
                    if (!_OrganizeMembers.Supports(inside) || inside.ElementType == LanguageElementType.Method)
                        return false;
                    container = inside;
                    continue;
                }
                position = previous == null ? TokenPosition.AfterStart : TokenPosition.BeforeEnd;
                cut = follow = previous ?? container;
                after = next ?? container;
                afterIsCodeChild = next != null;
                return true;
            }
        }
    }
}
