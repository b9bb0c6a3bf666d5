/*
 * XML persistence: Write to a writer, and Read from a reader, returning a bool.
 */
using System.Xml;

namespace DevExpress.ZenmeRix.Achievements {
    public interface IReadWriteItem {
        void Write(XmlWriter writer);
        bool Read(XmlTextReader reader);
    }
}
