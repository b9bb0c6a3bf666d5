using System.Runtime.InteropServices;

namespace VSLangProj
{
  /// <summary>
  /// Provides an interface to invoke the custom tool execution
  /// </summary>
  [TypeIdentifier]
  [Guid("89FF44C6-979D-49B6-AF56-EC9509001DE4")]
  [ComImport]
  public interface VSProjectItem
  {
    /// <summary>
    /// Performs any build time customizations requested by the author of the project goes here.
    /// </summary>
    [DispId(4)]
    void RunCustomTool();
  }
}
