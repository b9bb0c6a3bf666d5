/*
 * Declares searches for references to locals, fields, methods or any declaration within a scope,
 * plus yes-or-no tests on how a reference is passed as an argument. Each argument test except
 * ReferenceIsPassedAsAnArgument pairs one overload taking only the reference with one that also
 * takes a ScopeResolveResult.
 */
using System.Collections;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
  public interface IRefactoringService {
    /// <summary>
    /// Results come back as an untyped ArrayList, so callers must cast each item themselves.
    /// </summary>
    ArrayList FindAllLocalReferences(LanguageElement scope, LanguageElement element);
    ArrayList FindAllFieldReferences(LanguageElement scope, LanguageElement element);
    ArrayList FindAllMethodReferences(LanguageElement scope, string name, int count);
    IElementCollection FindAllReferences(IElement scope, IElement declaration);
    bool ReferenceIsPassedByRefOrOutArgument(ScopeResolveResult resolveResult, IElement reference);
    bool ReferenceIsPassedByRefOrOutArgument(IElement reference);
    bool ReferenceIsPassedByRefArgument(ScopeResolveResult resolveResult, IElement reference);
    bool ReferenceIsPassedByRefArgument(IElement reference);
    bool ReferenceIsPassedAsOutArgument(ScopeResolveResult resolveResult, IElement reference);
    bool ReferenceIsPassedAsOutArgument(IElement reference);
    bool ReferenceIsPassedAsAnArgument(IElement reference);
    bool ReferenceIsPassedAsAnArgument(ScopeResolveResult resolveResult, IElement reference);
  }
}
