/*
 * Element instruction that adds a target's changes to a ReplacementsInfo, given the resolver and
 * declaration; ForPreview marks a preview run.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
  public interface IElementProcessInstruction:IElementInstruction {
    bool ForPreview { get; set; }
    void CollectChangesForTarget(SourceTreeResolver resolver, DevExpress.CodeRush.Core.Replacement.ReplacementsInfo replacements, IElement declaration, IElement target);
  }
}
