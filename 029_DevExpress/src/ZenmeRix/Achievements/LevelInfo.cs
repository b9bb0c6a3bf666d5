/*
 * Describes one achievement level as a name and an image. SaveToXml and ReadFromXml use a flat
 * pair of sibling elements, LevelName then LevelImage with Base64 text, which differs from the
 * wrapped format of NamedImageInfo.Write.
 */
using System;
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements {
  public class LevelInfo : NamedImageInfo  {
    #region Consts
    const string STR_LevelName = "LevelName";
    const string STR_LevelImage = "LevelImage";
    #endregion Consts
    public LevelInfo() { }
    public LevelInfo(string name, byte[] imageData) : base(name, imageData) { }
    /// <summary>
    /// Unlike Write, there is no validity check here: Image must be non-null, because
    /// Convert.ToBase64String throws on null.
    /// </summary>
    public void SaveToXml(XmlWriter writer) {
      writer.WriteElementString(STR_LevelName, Name);
      writer.WriteElementString(STR_LevelImage, Convert.ToBase64String(Image));
    }
    /// <summary>
    /// Returns null when the reader is not on a LevelName element, which ends the loop in
    /// LoadLevels. LevelImage must come next, and text in it that is not Base64 throws a
    /// FormatException.
    /// </summary>
    public static LevelInfo ReadFromXml(XmlReader reader) {
      if(reader == null || !reader.IsStartElement(STR_LevelName)) {
        return null;
      }
      string name = ReadWriteUtils.ReadValue<string>(reader, STR_LevelName);
      byte[] image = Convert.FromBase64String(reader.ReadElementString(STR_LevelImage));
      return new LevelInfo(name, image);
    }

    protected override string ItemName {
      get { return "Level"; }
    }
  }
}
