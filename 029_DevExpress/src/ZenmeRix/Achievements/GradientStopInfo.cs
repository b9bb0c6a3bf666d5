/*
 * Holds one gradient stop, an offset and an integer color, which cannot be changed after
 * construction. The stop is written as a color element followed by an offset element and read back
 * in that same order.
 */
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements {
  public class GradientStopInfo {
    const string STR_GradientStopOffset = "GradientStopOffset";
    const string STR_GradientStopColor = "GradientStopColor";

    public GradientStopInfo(double offset, int color) {
      Offset = offset;
      Color = color;
    }

    /// <summary>
    /// Returns null when the reader is null or not on a GradientStopColor element;
    /// LoadGradientStops uses that null to stop its loop. The offset element must follow the color
    /// element.
    /// </summary>
    public static GradientStopInfo ReadFromXml(XmlReader reader) {
      if(reader == null || !reader.IsStartElement(STR_GradientStopColor)) {
        return null;
      }
      int color = ReadWriteUtils.ReadValue<int>(reader, STR_GradientStopColor);
      double offset = ReadWriteUtils.ReadValue<double>(reader, STR_GradientStopOffset);
      
      return new GradientStopInfo(offset, color);
    }
    public void WriteToXml(XmlWriter writer) {
      ReadWriteUtils.WriteValue(writer, STR_GradientStopColor, Color);
      ReadWriteUtils.WriteValue(writer, STR_GradientStopOffset, Offset);
    }

    public double Offset { get; private set; }
    public int Color { get; private set; }
  }
}
