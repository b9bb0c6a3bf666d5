using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The root of the full element model: a name and two lists of owned nodes. Nodes are the
	/// element's body (statements, members, files of a project); detail nodes are the parts that
	/// describe it (parameters, conditions, type references). Both lists report NodeList.Empty
	/// until a node is added.
	/// </summary>
	[Serializable]
	public abstract class BaseElement : ICloneable
	{
		string _Name = string.Empty;
		NodeList _Nodes;
		NodeList _DetailNodes;

		protected BaseElement()
		{
		}

		/// <summary>The stored name, as subclasses read and write it below the Name property.</summary>
		protected string InternalName
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public virtual string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>The element as the code trees show it: its name (one with no name gives its type's).</summary>
		public override string ToString()
		{
			return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
		}

		public NodeList Nodes { get { return _Nodes ?? NodeList.Empty; } }
		public NodeList DetailNodes { get { return _DetailNodes ?? NodeList.Empty; } }
		public int NodeCount { get { return _Nodes == null ? 0 : _Nodes.Count; } }
		public int DetailNodeCount { get { return _DetailNodes == null ? 0 : _DetailNodes.Count; } }

		/// <summary>The node list itself, created on first write.</summary>
		protected NodeList OwnNodes
		{
			get
			{
				if (_Nodes == null)
					_Nodes = new NodeList();
				return _Nodes;
			}
		}
		protected NodeList OwnDetailNodes
		{
			get
			{
				if (_DetailNodes == null)
					_DetailNodes = new NodeList();
				return _DetailNodes;
			}
		}

		public BaseElement Clone()
		{
			return Clone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// A copy of this element, detached from any parent. Subclasses that hold more than their
		/// fields (references into their own node lists) override CloneDataFrom to map them.
		/// </summary>
		public virtual BaseElement Clone(ElementCloneOptions options)
		{
			BaseElement clone = (BaseElement)MemberwiseClone();
			clone.ResetTreeLinks();
			clone.CloneDataFrom(this, options ?? ElementCloneOptions.Default);
			return clone;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>Clears what a member-wise copy shares with its source: its lists and links.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void ResetTreeLinks()
		{
			_Nodes = null;
			_DetailNodes = null;
		}

		/// <summary>Copies the source's data (name, ranges, child nodes as options ask) into this element.</summary>
		protected virtual void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			_Name = source._Name;
		}
	}
}
