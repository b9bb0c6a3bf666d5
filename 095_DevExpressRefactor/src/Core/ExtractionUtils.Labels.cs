using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
    public sealed partial class ExtractionUtils {
        /// <summary>
        /// Whether the range splits a goto from its label: a goto in the range jumps to a label
        /// outside it, or a label in the range is the target of a goto outside it.
        /// </summary>
        static bool SeparatesFlowBreakLabels(LanguageElement target, SourceRange range) {
            if (target == null || range.IsEmpty)
                return false;
            LanguageElement scope = target.GetParentMethodOrAccessor() ?? target;
            List<Goto> gotos = new List<Goto>();
            Dictionary<string, Label> labels = new Dictionary<string, Label>();
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(scope);
            while (enumerator.MoveNext()) {
                if (enumerator.Current is Goto)
                    gotos.Add((Goto)enumerator.Current);
                else if (enumerator.Current is Label && !labels.ContainsKey(((Label)enumerator.Current).Name))
                    labels.Add(((Label)enumerator.Current).Name, (Label)enumerator.Current);
            }
            foreach (Goto jump in gotos) {
                Label label;
                if (jump.Label == null || !labels.TryGetValue(jump.Label, out label))
                    continue;
                if (range.Contains(jump.Range) != range.Contains(label.Range))
                    return true;
            }
            return false;
        }
    }
}
