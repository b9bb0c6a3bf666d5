/*
 * An internal XML round trip; reading and writing each receive a version string.
 */
using System.Xml;

namespace DevExpress.CodeRush.Core {
  internal interface IXmlStorable {
    void ReadFromXml(string version, XmlReader reader);
    void WriteToXml(string version, XmlWriter writer);
  }
}
