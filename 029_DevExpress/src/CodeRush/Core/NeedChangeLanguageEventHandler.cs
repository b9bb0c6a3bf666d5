/*
 * A predicate, given an element and the caret, that decides whether to change the language.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core{
  public delegate bool NeedChangeLanguageHandler(LanguageElement element, SourcePoint caret);
}
