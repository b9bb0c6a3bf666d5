/*
 * Tree of storage nodes for a project: a ProjectNode holds directories and files, and each
 * DirectoryNode can hold more of both. All of them use the child bookkeeping in
 * ProjectItemContainerNode, which keeps items in a list for order and in a name dictionary for
 * lookup. The two collections must always change together. AddDirectory takes a
 * backslash-separated path, reuses the segments that already exist and creates the rest. Write
 * emits each node as an element with a Name attribute, followed by its children.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;

namespace CR_CodeIssueUI
{
    public class DirectoryNode : ProjectItemNode
    {
        /// <summary>
        /// The internal parameterless constructors leave Name null; the public ones set it.
        /// </summary>
        internal DirectoryNode()
            : base()
        {
        }

        public DirectoryNode(string name)
            : base(name)
        {
        }

        public void AddItem(ProjectItemNode item)
        {
            AddItemNode(item);
        }

        public ProjectItemNode GetItem(string name)
        {
            return GetItemNode(name);
        }

        public void RemoveItem(string name)
        {
            RemoveItemNode(name);
        }

        public void RemoveItem(ProjectItemNode item)
        {
            RemoveItemNode(item);
        }
        
        public DirectoryNode AddDirectory(string path)
        {
            return AddDirectoryNode(path);
        }

        public FileStorageNode AddFile(string name)
        {
            return AddFileNode(name);
        }

        public FileStorageNode GetFile(string name)
        {
            return GetItem(name) as FileStorageNode;
        }

        public DirectoryNode GetDirectory(string name)
        {
            return GetItem(name) as DirectoryNode;
        }
    }

    public class FileStorageNode : ProjectItemNode
    {
        internal FileStorageNode()
            : base()
        {
        }

        public FileStorageNode(string name)
            : base(name)
        {
        }
    }

    public abstract class ProjectItemContainerNode : StorageNode
    {
        /// <summary>
        /// Keeps insertion order, which is the order used when children are written.
        /// </summary>
        List<ProjectItemNode> _Items;
        /// <summary>
        /// Name index over the same items; names are case-sensitive and must be unique within one
        /// container.
        /// </summary>
        Dictionary<string, ProjectItemNode> _ItemsHash;

        public ProjectItemContainerNode()
            : base()
        {
            _Items = new List<ProjectItemNode>();
            _ItemsHash = new Dictionary<string, ProjectItemNode>();
        }

        /// <summary>
        /// Walks the path one segment at a time. Each existing segment is descended into, whether
        /// it is a directory or a file. The first missing segment becomes a new, unattached
        /// DirectoryNode, its intended container is reported through parentNode, and later segments
        /// are added beneath it. Example: with A already present, the path A\B\C gives parentNode =
        /// A and returns B with C inside it. If every segment exists, it returns null.
        /// </summary>
        protected DirectoryNode BuildDirectoryTree(string path, out ProjectItemContainerNode parentNode)
        {
            parentNode = null;
            DirectoryNode rootNode = null;
            DirectoryNode node = null;
            ProjectItemContainerNode curParentNode = this;
            string[] names = path.Split('\\');
            foreach (string name in names)
            {
                ProjectItemNode newNode = curParentNode.GetItemNode(name);
                if (newNode != null)
                {
                    parentNode = curParentNode;
                    curParentNode = newNode;
                    continue;
                }
                if (rootNode == null)
                {
                    parentNode = curParentNode;
                    node = new DirectoryNode(name);
                    rootNode = node;               
                }
                else
                    node = node.AddDirectory(name);
                curParentNode = node;
            }
            return rootNode;
        }

        protected void AddItemNode(ProjectItemNode item)
        {
            if (item == null)
                return;
            // Dictionary.Add throws on a duplicate or null name before the list is touched, so the
            // two collections stay in step.
            _ItemsHash.Add(item.Name, item);
            _Items.Add(item);
        }

        protected ProjectItemNode GetItemNode(string name)
        {
            ProjectItemNode item;
            if (_ItemsHash.TryGetValue(name, out item))
                return item;
            return null;
        }

        /// <summary>
        /// An unknown name gives null, which the overload below ignores.
        /// </summary>
        protected void RemoveItemNode(string name)
        {
            RemoveItemNode(GetItemNode(name));
        }

        protected void RemoveItemNode(ProjectItemNode item)
        {
            if (item == null)
                return;
            // An item's Name must not change while it is in a container, because removal looks it
            // up in the dictionary under its current name.
            _Items.Remove(item);
            _ItemsHash.Remove(item.Name);
        }

        /// <summary>
        /// Returns the topmost newly created directory, not the deepest, and attaches it to the
        /// container where the first missing segment sits. When every segment already exists,
        /// nothing is added and null is returned, because AddItemNode ignores null.
        /// </summary>
        protected DirectoryNode AddDirectoryNode(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            ProjectItemContainerNode parent;
            DirectoryNode dirNode = BuildDirectoryTree(path, out parent);
            if (parent != null)
                parent.AddDirectoryNode(dirNode);
            else
                AddDirectoryNode(dirNode);
            return dirNode;
        }

        protected void AddDirectoryNode(DirectoryNode directory)
        {
            AddItemNode(directory);
        }

        protected void RemoveDirectoryNode(DirectoryNode directory)
        {
            RemoveItemNode(directory);
        }

        /// <summary>
        /// Creates the file without looking at path separators; a name already used in this
        /// container throws.
        /// </summary>
        protected FileStorageNode AddFileNode(string name)
        {
            FileStorageNode file = new FileStorageNode(name);
            AddFileNode(file);
            return file;
        }

        protected void AddFileNode(FileStorageNode fileNode)
        {
            AddItemNode(fileNode);
        }

        protected void WriteItems(XmlWriter writer)
        {
            WriteNodes(writer, Children);
        }

        /// <summary>
        /// Exposes the items as StorageNode through GetEnumeration, in insertion order.
        /// </summary>
        public override IEnumerable<StorageNode> Children
        {
            get
            {
                IEnumerable<StorageNode> nodes = GetEnumeration(_Items);
                return nodes;
            }
        }

        public override int ChildrenCount
        {
            get
            {
                return _Items.Count;
            }
        }
    }

    public abstract class ProjectItemNode : ProjectItemContainerNode
    {
        string _Name;

        public ProjectItemNode()
            : base()
        {
        }

        public ProjectItemNode(string name)
            : base()
        {
            _Name = name;
        }

        public override void Read(XmlReader reader)
        {
        }

        /// <summary>
        /// The element name is the runtime type, DirectoryNode or FileStorageNode, with the name as
        /// an attribute and the children nested inside. FileStorageNode exposes no way to add
        /// children, so it writes an empty element.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            if (writer == null)
                return;
            Type type = GetType();
            writer.WriteStartElement(type.Name);
            try
            {
                writer.WriteAttributeString("Name", Name);
                WriteItems(writer);
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        public string Name { get { return _Name; } set { _Name = value; } }
    }

    public class ProjectNode : ProjectItemContainerNode
    {
        string _Name;

        internal ProjectNode()
            : base()
        {
        }

        public ProjectNode(string name)
            : base()
        {
            _Name = name;
        }

        public void AddItem(ProjectItemNode item)
        {
            AddItemNode(item);
        }

        public ProjectItemNode GetItem(string name)
        {
            return GetItemNode(name);
        }

        public void RemoveItem(string name)
        {
            RemoveItemNode(name);
        }

        public void RemoveItem(ProjectItemNode item)
        {
            RemoveItemNode(item);
        }

        /// <summary>
        /// Same path rules as DirectoryNode.AddDirectory: the path is split on backslashes and the
        /// topmost new directory is returned.
        /// </summary>
        public DirectoryNode AddDirectory(string path)
        {
            return AddDirectoryNode(path);
        }

        public FileStorageNode AddFile(string name)
        {
            return AddFileNode(name);
        }

        public FileStorageNode GetFile(string name)
        {
            return GetItem(name) as FileStorageNode;
        }

        public DirectoryNode GetDirectory(string name)
        {
            return GetItem(name) as DirectoryNode;
        }

        public override void Read(XmlReader reader)
        {
        }

        public override void Write(XmlWriter writer)
        {
            if (writer == null)
                return;
            // A fixed element name, where ProjectItemNode uses the runtime type name.
            writer.WriteStartElement("ProjectNode");
            try
            {
                writer.WriteAttributeString("Name", Name);
                WriteItems(writer);
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        public string Name { get { return _Name; } set { _Name = value; } }
    }
}
