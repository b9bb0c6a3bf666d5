/*
 * Callbacks for changed language options and for language support, each taking its own args.
 */
namespace DevExpress.CodeRush.Core{
  public delegate void LanguageOptionsChangedEventHandler(LanguageOptionsChangedEventArgs ea);
  public delegate void LanguageSupportedEventHandler(LanguageSupportedEventArgs ea);
}
