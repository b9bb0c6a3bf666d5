/*
 * Whether a replacement activated, and if so for a declaration or a reference.
 */
namespace DevExpress.CodeRush.Core.Replacement {
  public enum ReplacementActivationResult {
    NotActivated,
    ActivatedForDeclaration,
    ActivatedForReference
  }
}
