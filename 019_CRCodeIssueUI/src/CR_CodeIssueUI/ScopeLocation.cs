/*
 * Represents a path of scope nodes ordered from outermost to innermost, such as solution, project,
 * folder and file, and converts it to and from XML. Adding a node detaches it from any location it
 * already belongs to and records this location as its owner, so a node sits in at most one
 * location at a time. Clone, GetLocationPart and CloneDataFrom copy nodes through ScopeNode.Clone
 * rather than sharing them. Text round-trips through GetLocationString or ToString and FromString.
 * The root element is named after this class, and each child element is named after a ScopeNode
 * subclass, which is created by reflection when read back.
 */
using System;
using System.Xml;
using XmlNode = System.Xml.XmlNode;
using XmlElement = System.Xml.XmlElement;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using System.Collections.Generic;
using System.Collections;

namespace CR_CodeIssueUI
{
    public class ScopeLocation : ICloneable
    {
        const string StrDot = ".";

        /// <summary>
        /// A linked list gives ordered appends; index access has to walk it, see GetNode.
        /// </summary>
        LinkedList<ScopeNode> _Nodes;

        public ScopeLocation()
        {
            _Nodes = new LinkedList<ScopeNode>();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        ScopeNode CreateScopeNode(XmlNode node)
        {
            if (node == null)
                return null;
            // Maps an element name to a type in this class's namespace, e.g. FileScopeNode becomes
            // CR_CodeIssueUI.FileScopeNode, and creates it with its public parameterless
            // constructor. Type.GetType, given a name without an assembly, searches only the
            // calling assembly and mscorlib.
            return Activator.CreateInstance(Type.GetType(GetFullTypeName(node))) as ScopeNode;
        }

        string GetFullTypeName(XmlNode node)
        {
            return GetType().Namespace + StrDot + node.Name;
        }

        /// <summary>
        /// Uses the runtime type name, so a subclass would write and expect a different root
        /// element name.
        /// </summary>
        string GetNodeName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Example output for a solution and a project: &lt;ScopeLocation&gt;&lt;SolutionScopeNode
        /// Name="S" /&gt;&lt;ProjectScopeNode Name="P" /&gt;&lt;/ScopeLocation&gt;, with line
        /// breaks only when indent is true. The writer is disposed before the string is read, so
        /// all buffered output has been flushed.
        /// </summary>
        string GetLocationString(bool indent)
        {
            using (StringWriter stream = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = indent;
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    Write(writer);
                return stream.ToString();
            }
        }

        void Write(XmlWriter writer)
        {
            if (writer == null)
                return;
            string name = GetNodeName();
            writer.WriteStartElement(name);
            // The finally closes the element even if a node's Write throws, which keeps the
            // writer's element nesting balanced.
            try
            {
                WriteNodes(writer);
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        void WriteNodes(XmlWriter writer)
        {
            if (writer == null || _Nodes == null)
                return;
            foreach (ScopeNode node in _Nodes)
                WriteNode(node, writer);
        }

        void WriteNode(ScopeNode node, XmlWriter writer)
        {
            if (writer == null)
                return;
            node.Write(writer);
        }

        /// <summary>
        /// Checks only the document's first child, which must be named exactly ScopeLocation
        /// (case-sensitive). Otherwise nothing is read and the location stays empty.
        /// </summary>
        void Read(XmlDocument doc)
        {
            if (doc == null)
                return;
            XmlNodeList list = doc.ChildNodes;
            if (list.Count == 0)
                return;
            string name = GetNodeName();
            XmlNode node = list[0];
            if (string.Compare(node.Name, name, false) != 0)
                return;
            ReadNodes(node.ChildNodes);
        }

        void ReadNodes(XmlNodeList nodes)
        {
            if (nodes == null)
                return;
            foreach (XmlNode node in nodes)
            {
                ScopeNode scopeNode = ReadNode(node);
                if (scopeNode != null)
                    Add(scopeNode);
            }
        }

        /// <summary>
        /// If the created object is not a ScopeNode, the as-cast gives null and ReadNodes skips
        /// that element.
        /// </summary>
        ScopeNode ReadNode(XmlNode node)
        {
            if (node == null)
                return null;
            ScopeNode scopeNode = CreateScopeNode(node);
            if (scopeNode == null)
                return null;
            scopeNode.Read(node);
            return scopeNode;
        }

        /// <summary>
        /// Walks the list counting positions, so access takes linear time. An index out of range,
        /// including a negative one, returns null instead of throwing.
        /// </summary>
        ScopeNode GetNode(int index)
        {
            if (_Nodes == null || _Nodes.Count == 0)
                return null;
            int n = 0;
            foreach (ScopeNode node in _Nodes)
            {
                if (n == index)
                    return node;
                ++n;
            }
            return null;
        }

        protected void CloneDataFrom(ScopeLocation location)
        {
            if (location == null)
                return;
            foreach (ScopeNode child in location._Nodes)
            {
                ScopeNode node = child.Clone();
                if (node != null)
                    Add(node);
            }
        }

        /// <summary>
        /// Order matters here. Remove first detaches the node from its previous owner, which does
        /// nothing for a fresh node. The node is then appended and its owner set to this location.
        /// Adding a node that is already in this location moves it to the end.
        /// </summary>
        public void Add(ScopeNode node)
        {
            node.Remove();
            _Nodes.AddLast(new LinkedListNode<ScopeNode>(node));
            node.SetScopeLocation(this);
        }

        public void AddRange(IEnumerable<ScopeNode> nodes)
        {
            foreach (ScopeNode node in nodes)
                Add(node);
        }

        /// <summary>
        /// Iterates the copied array from GetNodes, so moving each node out of the source location
        /// does not disturb the loop. Afterwards the source location is empty.
        /// </summary>
        public void AddRange(ScopeLocation location)
        {
            if (location == null)
                return;
            foreach (ScopeNode node in location.GetNodes())
                Add(node);
        }

        /// <summary>
        /// LinkedList.Remove drops the first matching entry, and the node's owner is cleared
        /// whether or not it was found.
        /// </summary>
        public void Remove(ScopeNode node)
        {
            _Nodes.Remove(node);
            node.SetScopeLocation(null);
        }

        public void Clear()
        {
            _Nodes.Clear();
        }

        /// <summary>
        /// Deep copy: each node is cloned, so the clone's nodes belong only to the clone.
        /// </summary>
        public ScopeLocation Clone()
        {
            ScopeLocation location = new ScopeLocation();
            location.CloneDataFrom(this);
            return location;
        }

        public override string ToString()
        {
            return GetLocationString(true);
        }

        public string GetLocationString()
        {
            return GetLocationString(false);
        }

        /// <summary>
        /// Null input gives null, and malformed XML makes LoadXml throw. Setting XmlResolver to
        /// null stops the document from resolving external resources such as DTDs.
        /// </summary>
        public static ScopeLocation FromString(string location)
        {
            if (location == null)
                return null;
            ScopeLocation loc = new ScopeLocation();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(location);
            loc.Read(doc);
            return loc;
        }

        public ScopeNode[] GetNodes()
        {
            ScopeNode[] nodes = new ScopeNode[Count];
            _Nodes.CopyTo(nodes, 0);
            return nodes;
        }

        /// <summary>
        /// Equal only when both have the same count and their nodes match pairwise, in order,
        /// through ScopeNode.IsEqual.
        /// </summary>
        public bool IsEqual(ScopeLocation location)
        {
            if (location == null)
                return false;
            if (Count != location.Count)
                return false;
            ScopeNode[] nodes1 = GetNodes();
            ScopeNode[] nodes2 = location.GetNodes();
            int num = Count;
            for (int n = 0; n < num; ++n)
            {
                ScopeNode node1 = nodes1[n];
                ScopeNode node2 = nodes2[n];
                if (!node1.IsEqual(node2))
                    return false;
            }
            return true;
        }

        public static ScopeLocation GetFileLocation(ISourceFile fileNode)
        {
            ScopeLocationHelper helper = new ScopeLocationHelper();
            return helper.GetFileLocation(fileNode);
        }

        /// <summary>
        /// Reduces any element to its file: a source file is used directly, otherwise the element's
        /// FirstFile. The resulting location therefore never goes below file level.
        /// </summary>
        public static ScopeLocation GetElementLocation(IElement element)
        {
            if (element == null)
                return null;
            ISourceFile sourceFile = element as ISourceFile;
            if (sourceFile == null)
                sourceFile = element.FirstFile;
            return GetFileLocation(sourceFile);
        }

        /// <summary>
        /// Returns cloned nodes from the start up to and including node, compared by reference. For
        /// [Solution, Project, File] and the Project node this gives [Solution, Project]. A node
        /// not in this location gives a copy of the whole path, and null gives an empty location.
        /// </summary>
        public ScopeLocation GetLocationPart(ScopeNode node)
        {
            ScopeLocation locationPart = new ScopeLocation();
            if (node == null)
                return locationPart;
            foreach (ScopeNode scopeNode in _Nodes)
            {
                ScopeNode clone = scopeNode.Clone();
                if (clone != null)
                    locationPart.Add(clone);
                if (scopeNode == node)
                    break;
            }
            return locationPart;
        }

        /// <summary>
        /// Null or empty input gives null, not an empty sequence. Each string goes through
        /// FromString, so one malformed string makes the whole call throw.
        /// </summary>
        public static IEnumerable<ScopeLocation> GetScopes(string[] scopes)
        {
            if (scopes == null || scopes.Length == 0)
                return null;
            List<ScopeLocation> list = new List<ScopeLocation>();
            foreach (string scope in scopes)
            {
                ScopeLocation location = FromString(scope);
                if (location != null)
                    list.Add(location);
            }
            return list;
        }

        /// <summary>
        /// Yields one prefix per node, outermost first. [Solution, Project, File] gives [Solution],
        /// then [Solution, Project], then [Solution, Project, File], the last being a copy of the
        /// full location.
        /// </summary>
        public IEnumerable<ScopeLocation> GetParentScopes()
        {
            List<ScopeLocation> locations = new List<ScopeLocation>();
            ScopeNode[] nodes = GetNodes();
            if (nodes == null)
                return locations;
            foreach (ScopeNode node in nodes)
            {
                ScopeLocation locationPart = GetLocationPart(node);
                locations.Add(locationPart);
            }
            return locations;
        }

        #region IO
        public XmlNode Write(XmlDocument doc)
        {
            if (doc == null)
                return null;
            string name = GetNodeName();
            XmlElement node = doc.CreateElement(name);
            foreach (ScopeNode scopeNode in _Nodes)
            {
                XmlNode subNode = scopeNode.Write(doc);
                node.AppendChild(subNode);
            }
            return node;
        }

        /// <summary>
        /// Applies the same name check as the document overload. Existing nodes are not cleared, so
        /// the nodes read are appended after them.
        /// </summary>
        public void Read(XmlNode node)
        {
            if (node == null)
                return;
            string name = GetNodeName();
            if (node.Name != name)
                return;
            XmlNodeList children = node.ChildNodes;
            ReadNodes(children);
        }
        #endregion

        /// <summary>
        /// The innermost node, or null when the location is empty.
        /// </summary>
        public ScopeNode LastNode
        {
            get
            {
                LinkedListNode<ScopeNode> node = _Nodes.Last;
                if (node != null)
                    return node.Value;
                return null;
            }
        }
        public int Count { get { return _Nodes.Count; } }
        public ScopeNode this[int index] { get { return GetNode(index); } }
    }
}
