/*
 * Represents a demand-loaded event item that carries one extra value, an event group, stored in
 * and read from a single "eventgroup" XML element. It is kept out of the global items and is filed
 * under a per-assembly events section.
 */
using System.IO;
using System.Reflection;
using System.Xml;

using DevExpress.CodeRush.Common;
using EnvDTE;

namespace DevExpress.ZenmeRix.Loader {
    public class DemandableEvent : DemandableItem {
        /// <summary>
        /// Empty by default, and the four-argument constructor keeps it empty when it is given
        /// null.
        /// </summary>
        string _EventGroup = string.Empty;

        protected internal DemandableEvent(PlugInAssembly assembly, XmlReader reader, string version)
            : base(assembly, reader, version) {
        }

        protected internal DemandableEvent(PlugInAssembly assembly, DemandType type, string name)
            : base(assembly, type, name) {
        }

        protected internal DemandableEvent(PlugInAssembly assembly, DemandType type, string name, string eventGroup)
            : base(assembly, type, name) {
            if (eventGroup != null)
                _EventGroup = eventGroup;
        }

        /// <summary>
        /// Always false, so items of this kind never join the global items.
        /// </summary>
        protected internal override bool AddToGlobalItems { get { return false; } }

        /// <summary>
        /// Example: the assembly file name "C:\Plugins\Foo.Bar.dll" gives "Foo.Bar.Events", because
        /// only the last extension is removed.
        /// </summary>
        protected internal override string SectionName {
            get { return string.Format("{0}.Events", Path.GetFileNameWithoutExtension(Assembly.FileName)); }
        }

        /// <summary>
        /// An empty element reads back as an empty string rather than null.
        /// </summary>
        protected override void LoadData(XmlReader reader, string version) {
            _EventGroup = reader.ReadElementString("eventgroup");
        }

        protected override void StoreData(XmlWriter writer, string version) {
            writer.WriteElementString("eventgroup", _EventGroup);
        }

        public string EventGroup { get { return _EventGroup; } }
    }
}
