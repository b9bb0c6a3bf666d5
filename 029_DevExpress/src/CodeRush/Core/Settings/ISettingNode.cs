using System.Xml;

namespace DevExpress.CodeRush.Core.Settings {
  /// <summary>
  /// This interface defines the methods and properties common for setting nodes and settings files.
  /// </summary>
  public interface ISettingNode {
    /// <summary>
    /// Outputs all settings in this node in XML format.
    /// </summary>
    /// <param name="writer">XML writer where the settings should be outputted.</param>
    void Store(XmlTextWriter writer);

		/// <summary>
		/// Retrieves a setting node.
		/// </summary>
		/// <param name="reader">XmlTextReader with the current setting node.</param>
		/// <param name="name">Name of setting node in specified settings file.</param>
		/// <returns>The setting node object.</returns>
		ISettingNode Get(XmlReader reader, string name);

    /// <summary>
    /// Gets or sets the name of the settings entity, i.e., settings file or section.
    /// </summary>
    string Name { get; set; }
  }
}
