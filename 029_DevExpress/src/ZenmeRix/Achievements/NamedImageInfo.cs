/*
 * Base class for items that pair a name with image bytes. Write and Read use a wrapper element
 * named by the subclass's ItemName, holding Name and PngImage children.
 */
using System;
using System.Xml;
using System.Drawing;

namespace DevExpress.ZenmeRix.Achievements {
  public abstract class NamedImageInfo : IReadWriteItem {
    
    protected abstract string ItemName { get; }
    public NamedImageInfo() {}
    public NamedImageInfo(string name, byte[] imageData) {
      Name = name;
      Image = imageData;
    }
    /// <summary>
    /// Items without a name or an image are not written at all, so writing null or invalid items
    /// adds nothing to the output.
    /// </summary>
    public virtual void Write(XmlWriter writer) {
      if(writer == null || !IsValid) {
        return;
      }
      writer.WriteStartElement(ItemName);
      writer.WriteElementString("Name", Name);
      writer.WriteElementString("PngImage", Convert.ToBase64String(Image));
      writer.WriteEndElement();
    }
    /// <summary>
    /// Expects the wrapper element, then Name, then PngImage, and returns false at the first one
    /// not found. Name is already set when the image step fails.
    /// </summary>
    public virtual bool Read(XmlTextReader reader) {
      if(!ReadWriteUtils.SkipToProperty(reader,ItemName)) {
        return false;
      }
      string name;
      if(!ReadWriteUtils.SkipAndReadValue(reader, "Name", out name)) {
        return false;
      }
      Name = name;
      byte[] image;
      if(!ReadWriteUtils.SkipAndReadValue(reader, "PngImage", out image)) {
        return false;
      }
      Image = image;
      return true;
    }
    /// <summary>
    /// Valid means a non-empty name and a non-null image; an empty image array still counts as
    /// valid.
    /// </summary>
    protected virtual bool IsValid {
      get { return !string.IsNullOrEmpty(Name) && Image != null; }
    }
    public string Name { get; set; }
    public byte[] Image { get; set; }
  }
}
