using System.Runtime.CompilerServices;
namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Interface for getting multi language name.
  /// </summary>
  public interface IMultiLanguageExtension {
    /// <summary>
    /// Checks wether store supports given language ID.
    /// </summary>
    /// <param name="languageID">Language ID for check.</param>
    /// <returns>Return true, if language is supported, false otherwise.</returns>
    bool IsLanguageSupported(string languageID);
  }
}
