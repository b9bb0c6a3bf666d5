/*
 * An element instruction that checks a target against its declaration, using a resolver.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
  public interface IElementAnalyzeInstruction:IElementInstruction {
    bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target);
  }

}
