/*
 * Holds one badge of an achievement: parameters, points, display texts and a Base64-encoded image.
 * Read parses the children of a Badge element in any order and leaves the reader past its end tag.
 * Write emits the same element, leaving out optional values that are empty.
 */
using System;
using System.Drawing;
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements {
  public sealed class AchievementItemInfo {
    #region Consts
    const string STR_Badge = "Badge";
    const string STR_Parameters = "Parameters";
    const string STR_Points = "Points";
    const string STR_ParametersText = "ParametersText";
    const string STR_Info = "Info";
    const string STR_Message = "Message";
    const string STR_ShareText = "ShareText";
    const string STR_Hint = "Hint";
    const string STR_Image = "Image";
    #endregion Consts

    public AchievementItemInfo() { }

    /// <summary>
    /// Does nothing, and does not move the reader, unless it stands on a Badge element.
    /// </summary>
    public void Read(XmlReader reader) {
      if(reader.Name != STR_Badge) {
        return;
      }
      reader.Read();
      while(reader.IsStartElement()) {
        // Empty child elements are stepped over, so their properties keep their previous values.
        if(reader.IsEmptyElement) {
          reader.Read();
          continue;
        }
        string propertyName = reader.Name;
        switch(propertyName) {
          case STR_Parameters:
            Parameters = reader.ReadElementString(STR_Parameters);
            break;
          case STR_Points:
            string pointsString = reader.ReadElementString(STR_Points);
            int points;
            // A value that does not parse as an integer leaves Points unchanged.
            if(int.TryParse(pointsString, out points)) {
              Points = points;
            }
            break;
          case STR_Message:
            Message = reader.ReadElementString(STR_Message);
            break;
          case STR_ShareText:
            ShareText = reader.ReadElementString(STR_ShareText);
            break;
          case STR_Hint:
            Hint = reader.ReadElementString(STR_Hint);
            break;
          case STR_Image:
            string imagedata = reader.ReadElementString(STR_Image);
            // Text that is not valid Base64 is ignored. Image keeps any earlier value, or becomes
            // an empty array if it had none, so it is never null after an Image element is read.
            try {
              Image = Convert.FromBase64String(imagedata);
            } catch { }
            if(Image == null) {
              Image = new byte[] { };
            }
            break;

          case STR_ParametersText:
            ParametersText = reader.ReadElementString(STR_ParametersText);
            break;
          case STR_Info:
            Info = reader.ReadElementString(STR_Info);
            break;
          default:
            reader.Skip();
            break;
        }
      }
      // End of badge
      reader.Skip();

    }

    /// <summary>
    /// Parameters and Points are always written. Message, ShareText, Hint, ParametersText and Info
    /// are written only when non-empty, and Image whenever it is non-null, even when empty.
    /// </summary>
    public void Write(XmlWriter writer) {
      writer.WriteStartElement(STR_Badge);
      writer.WriteElementString(STR_Parameters, Parameters);
      writer.WriteElementString(STR_Points, Points.ToString());
      if(!string.IsNullOrEmpty(Message)) {
        writer.WriteElementString(STR_Message, Message);
      }
      if(!string.IsNullOrEmpty(ShareText)) {
        writer.WriteElementString(STR_ShareText, ShareText);
      }
      if(!string.IsNullOrEmpty(Hint)) {
        writer.WriteElementString(STR_Hint, Hint);
      }
      if(!string.IsNullOrEmpty(ParametersText)) {
        writer.WriteElementString(STR_ParametersText, ParametersText);
      }
      if(!string.IsNullOrEmpty(Info)) {
        writer.WriteElementString(STR_Info, Info);
      }
      if(Image != null) {
        writer.WriteElementString(STR_Image, Convert.ToBase64String(Image));
      }
      writer.WriteEndElement();
    }
    public string Parameters { get; set; }
    public int Points { get; set; }
    public string Message { get; set; }
    public string ShareText { get; set; }
    public string Hint { get; set; }
    public string ParametersText { get; set; }
    public string Info { get; set; }
    public byte[] Image { get; set; }
  }
}
