/*
 * Models a tree of storage nodes that save to and load from XML, with each node type reading and
 * writing its own element. Writing wraps the children in the parent's element and has each child
 * write itself. Reading creates a node from the current element's name, lets it read its own
 * content, and repeats until the parent's end element. SolutionNode keeps its projects both in a
 * list, which fixes the write order, and in a dictionary keyed by name for lookup, and its add and
 * remove methods keep the two in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace CR_CodeIssueUI
{
	public class SolutionNode : StorageNode
	{
		Dictionary<string, ProjectNode>	_ProjectsHash;
		List<ProjectNode>				_Projects;

		public SolutionNode()
		{
			this._Projects		= new List<ProjectNode>();
			this._ProjectsHash	= new Dictionary<string, ProjectNode>();
		}

		#region inner implementation
		void ReadProjects(XmlReader reader)
		{
			foreach (ProjectNode node in ReadNodes(reader))
				AddProject(node);
		}
		void WriteProjects(XmlWriter writer)
		{
			IEnumerable<StorageNode> nodes = GetEnumeration(this.Projects);
			WriteNodes(writer, nodes);
		}
		#endregion

		#region API
		public ProjectNode AddProject(string id)
		{
			ProjectNode node = new ProjectNode(id);
			AddProject(node);
			return node;
		}
		public void AddProject(ProjectNode node)
		{
			// Keyed by Name, so adding a second project with the same name throws before the
			// list is changed.
			this._ProjectsHash.Add(node.Name, node);
			this._Projects.Add(node);
		}
		public ProjectNode GetProject(string id)
		{
			ProjectNode node;
			// An unknown key gives null rather than an exception.
			if (this._ProjectsHash.TryGetValue(id, out node))
				return node;
			return null;
		}
		public void RemoveProject(string id)
		{
			RemoveProject(GetProject(id));
		}
		public void RemoveProject(ProjectNode node)
		{
			// A null node, which GetProject returns for unknown keys, is ignored, so removing a
			// missing project does nothing.
			if (node == null)
				return;
			this._Projects.Remove(node);
			this._ProjectsHash.Remove(node.Name);
		}
		#endregion

		public override void Read(XmlReader reader)
		{
			if (reader == null)
				return;

			// IsEmptyElement must be read before ReadStartElement moves the reader. An empty
			// SolutionNode element has no end tag, so returning here avoids calling
			// ReadEndElement.
			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement("SolutionNode");
			if (isEmpty)
				return;
			try
			{
				ReadProjects(reader);
			}
			finally
			{
				reader.ReadEndElement();
			}
		}
		public override void Write(XmlWriter writer)
		{
			if (writer == null)
				return;

			writer.WriteStartElement("SolutionNode");
			try
			{
				WriteProjects(writer);
			}
			finally
			{
				writer.WriteEndElement();
			}
		}
		public override IEnumerable<StorageNode> Children
		{
			get { return GetEnumeration(this._Projects); }
		}
		public override int ChildrenCount
		{
			get { return this._Projects.Count; }
		}
		public IEnumerable<ProjectNode> Projects
		{
			get { return this._Projects; }
		}
	}

	public abstract class StorageNode
	{
		#region protected internal routines
		/// <summary>
		/// Yields lazily and casts each object to StorageNode; a null collection yields nothing.
		/// </summary>
		protected IEnumerable<StorageNode> GetEnumeration(IEnumerable objects)
		{
			if (objects != null)
				foreach (StorageNode node in objects)
					yield return node;
		}
		protected IEnumerable<StorageNode> ReadNodes(XmlReader reader)
		{
			if (reader == null)
				yield break;

			// Each child's Read must leave the reader past its own element, or this loop meets the
			// same node again. The loop stops on the parent's end element, which the caller then
			// consumes.
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				StorageNode node = ReadNode(reader);
				yield return node;
			}
		}
		protected StorageNode ReadNode(XmlReader reader)
		{
			if (reader == null)
				return null;

			string name = reader.Name;
			StorageNode node = CreateNode(name);
			node.Read(reader);
			return node;
		}
		/// <summary>
		/// Maps an XML element name to the matching node type; any other name gives null.
		/// </summary>
		StorageNode CreateNode(string name)
		{
			switch (name)
			{
				case "SolutionNode":		return new SolutionNode();
				case "ProjectNode":			return new ProjectNode();
				case "DirectoryNode":		return new DirectoryNode();
				case "FileStorageNode":		return new FileStorageNode();
				default:					return null;
			}
		}
		protected void WriteNodes(XmlWriter writer, IEnumerable<StorageNode> nodes)
		{
			if (writer == null || nodes == null)
				return;

			foreach (var node in nodes)
				node.Write(writer);
		}
		#endregion
		public virtual void Read(XmlReader reader)
		{
		}
		public virtual void Write(XmlWriter writer)
		{
		}
		public bool HasChildren
		{
			get { return (ChildrenCount > 0); }
		}
		public abstract IEnumerable<StorageNode> Children { get; }
		public abstract int ChildrenCount { get; }
	}

	public abstract class StorageNodeReader
	{
	}

	public abstract class StorageNodeWriter
	{
	}
}
