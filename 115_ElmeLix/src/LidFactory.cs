using DevExpress.CodeRush.Core;

namespace ElmeLix {
  /// <summary>
  /// Sealed class that provides linked identifier objects factory method
  /// </summary>
  internal sealed class LidFactory {
    // Clients of this factory object are not allowed to instantiate a
    // an instance of this class.
    private LidFactory() {}

    /// <summary>
    /// Creates a linked identifier object for the given data
    /// </summary>
    /// <param name="data">An object containing the data nessesary to create a linked identifier object</param>
    /// <returns>a linked indetifier object whose type depends on the type of the LidData object you passed in</returns>
    public static LinkedIdentifier New(LidData data) {
      // Checks run from most to least specific, so a subclass is matched before its base.
      // TypeAwareLidData is tested first, which matters if it derives from one of the other data
      // types.
      if (data is TypeAwareLidData)
        return new TypeAwareLinkedIdentifier((TypeAwareLidData)data);
      if (data is FormattableLidData)
        return new FormattableLinkedIdentifier((FormattableLidData)data);
      if( data is TextLidData)
        return new TextLinkedIdentifier((TextLidData)data);
      return new LinkedIdentifier(data);
    }
  }
}
