// Stand-in for the IDE test platform's run settings (see TestPlatformCore.csproj): a .runsettings
// document, whose RunConfiguration section is read by the served object model's RunConfiguration.
using System;
using System.IO;
using System.Xml;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Adapter;

namespace Microsoft.VisualStudio.TestPlatform.Core
{
  public class RunSettings : IRunSettings
  {
    XmlDocument _Document;

    public string SettingsXml
    {
      get { return _Document == null ? null : _Document.OuterXml; }
    }

    /// <summary>
    /// Reads the document; its root must be RunSettings.
    /// </summary>
    public void LoadSettingsXml(string settingsXml)
    {
      var document = new XmlDocument();
      using (var reader = XmlReader.Create(new StringReader(settingsXml)))
        document.Load(reader);
      if (document.DocumentElement == null || document.DocumentElement.Name != "RunSettings")
        throw new XmlException("The root of run settings must be RunSettings.");
      _Document = document;
    }

    /// <summary>
    /// The provider of a section, loaded with it; the platform knows one kind, RunConfiguration. Null
    /// for another name, or when the section is missing.
    /// </summary>
    public ISettingsProvider GetSettings(string settingsName)
    {
      if (_Document == null || settingsName != "RunConfiguration")
        return null;
      XmlElement section = _Document.DocumentElement[settingsName];
      if (section == null)
        return null;
      var provider = new RunConfigurationProvider();
      using (var reader = XmlReader.Create(new StringReader(section.OuterXml)))
      {
        reader.Read();
        provider.Load(reader);
      }
      return provider;
    }

    /// <summary>
    /// Holds the RunConfiguration section as the object model reads it.
    /// </summary>
    class RunConfigurationProvider : ISettingsProvider
    {
      public RunConfiguration Settings { get; private set; }

      public void Load(XmlReader reader)
      {
        Settings = RunConfiguration.FromXml(reader);
      }
    }
  }
}
