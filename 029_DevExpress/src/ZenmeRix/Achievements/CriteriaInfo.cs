/*
 * Holds a criteria caption and description and converts them to and from XML under an element
 * whose name subclasses can change through ItemName.
 */
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements{
  public class CriteriaInfo : IReadWriteItem {
    public CriteriaInfo() { }
    public CriteriaInfo(string caption, string description) {
      Caption = caption;
      Description = description;
    }
    /// <summary>
    /// A null writer writes nothing and does not throw.
    /// </summary>
    public virtual void Write(XmlWriter writer) {
      if(writer == null) {
        return;
      }
      writer.WriteStartElement(ItemName);
      writer.WriteElementString("Caption", Caption);
      writer.WriteElementString("Description", Description);
      writer.WriteEndElement();
    }
    /// <summary>
    /// Expects the wrapper element, then Caption, then Description, and returns false at the first
    /// one not found. Caption may already be set when the Description step fails.
    /// </summary>
    public virtual bool Read(XmlTextReader reader) {
      if(!ReadWriteUtils.SkipToProperty(reader, ItemName)) {
        return false;
      }
      string caption;
      if(!ReadWriteUtils.SkipAndReadValue(reader, "Caption", out caption)) {
        return false;
      }
      Caption = caption;
      string description;
      if(!ReadWriteUtils.SkipAndReadValue(reader, "Description", out description)) {
        return false;
      }
      Description = description;
      return true;
    }
    /// <summary>
    /// Wrapper element name used by both Write and Read.
    /// </summary>
    protected virtual string ItemName {
      get { return "Criteria"; }
    }
    public string Caption { get; set; }
    public string Description { get; set; }
  }
}
