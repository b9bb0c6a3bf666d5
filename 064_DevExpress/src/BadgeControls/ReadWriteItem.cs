/*
 * Abstract base for dependency objects that write themselves to XML and read themselves back.
 */
using System.Windows;
using System.Xml;

namespace BadgeControls
{
    public abstract class ReadWriteItem : DependencyObject
    {
        #region Members
        public abstract void Write(XmlWriter writer);
        public abstract bool Read(XmlTextReader reader);
        #endregion
    }
}
