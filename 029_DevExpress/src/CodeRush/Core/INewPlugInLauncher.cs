namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Contract that must be implemented by an object that can instantiate a new PlugIn.
  /// </summary>
  public interface INewPlugInLauncher {
    /// <summary>
    /// Instantiate and launch the new PlugIn
    /// </summary>
    /// <param name="automationObject">CodeRush's AutomationObject instance</param>
    void Launch(object automationObject);
  }
}
