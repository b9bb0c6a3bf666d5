/*
 * Base for one step of a scope path. It holds a name, a back-reference to the ScopeLocation that
 * owns it, and the XML form shared by every kind of step. The element name is always the runtime
 * type name, and the name is stored as a Name attribute, written either through an XmlWriter or
 * into an XmlDocument. Subclasses supply Clone and may override the display hooks, and only
 * ScopeLocation sets the owner, through SetScopeLocation.
 */
using System;
using System.Xml;
using XmlNode = System.Xml.XmlNode;
using XmlElement = System.Xml.XmlElement;
using XmlAttribute = System.Xml.XmlAttribute;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class ScopeNode : ICloneable
    {
        private const string StrNameAttribute = "Name";

        string _Name;
        ScopeLocation _ScopeLocation;

        public abstract ScopeNode Clone();

        public ScopeNode()
        {
        }

        #region ICloneable Members
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        string GetNodeName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// ScopeLocation.Add and Remove call this to keep the back-reference in step with the
        /// owning list.
        /// </summary>
        internal void SetScopeLocation(ScopeLocation location)
        {
            _ScopeLocation = location;
        }

        /// <summary>
        /// A missing node or attribute gives an empty string, so a node read through this path
        /// never gets a null Name.
        /// </summary>
        string GetAttributeValue(XmlNode node, string name)
        {
            if (node == null)
                return string.Empty;
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
                return string.Empty;
            return attribute.Value;
        }

        #region IO

        protected virtual void ReadData(XmlNode node)
        {
            if (node == null)
                return;
            Name = GetAttributeValue(node, StrNameAttribute);
        }

        protected virtual void WriteData(XmlWriter writer)
        {
            if (writer == null)
                return;
            writer.WriteAttributeString(StrNameAttribute, Name);
        }

        protected virtual void WriteData(XmlDocument doc, XmlElement node)
        {
            if (doc == null || node == null)
                return;
            XmlAttribute attribute = doc.CreateAttribute(StrNameAttribute);
            attribute.Value = Name;
            node.Attributes.Append(attribute);
        }
        #endregion

        /// <summary>
        /// Copies only the name; the owner is left unset, so a clone starts detached.
        /// </summary>
        protected virtual void CloneDataFrom(ScopeNode node)
        {
            if (node == null)
                return;
            _Name = node._Name;
        }

        /// <summary>
        /// Does nothing for a node that has no owner.
        /// </summary>
        public void Remove()
        {
            ScopeLocation location = ScopeLocation;
            if (location == null)
                return;
            location.Remove(this);
        }

        #region IO

        public virtual void Write(XmlWriter writer)
        {
            if (writer == null)
                return;
            string name = GetNodeName();
            writer.WriteStartElement(name);
            try
            {
                WriteData(writer);
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        public virtual XmlNode Write(XmlDocument doc)
        {
            if (doc == null)
                return null;
            string name = GetNodeName();
            XmlElement node = doc.CreateElement(name);
            WriteData(doc, node);
            return node;
        }

        /// <summary>
        /// The element must be named exactly as this node's type (case-sensitive); otherwise the
        /// node is left unchanged.
        /// </summary>
        public virtual void Read(XmlNode node)
        {
            if (node == null)
                return;
            string name = GetNodeName();
            if (string.Compare(node.Name, name, false) != 0)
                return;
            ReadData(node);
        }
        #endregion

        /// <summary>
        /// Compares only Name, ordinal and case-sensitive, and not the node type, so a
        /// ProjectScopeNode and a FileScopeNode with the same name count as equal.
        /// </summary>
        public virtual bool IsEqual(ScopeNode node)
        {
            if (node == null)
                return false;
            if (string.Compare(Name, node.Name, false) != 0)
                return false;
            return true;
        }

        public virtual string GetScopeTypeName()
        {
            return string.Empty;
        }

        public virtual ScopeImageIndex GetScopeImageIndex()
        {
            return ScopeImageIndex.Node;
        }

        public virtual string GetScopeHintText()
        {
            return string.Empty;
        }

        public ScopeLocation ScopeLocation { get { return _ScopeLocation; } }
        public string Name { get { return _Name; } set { _Name = value; } }
    }
}
