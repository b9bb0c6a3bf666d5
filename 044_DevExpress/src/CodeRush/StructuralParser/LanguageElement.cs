using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element of a parsed source tree. It knows its parent, owns its child nodes and detail
	/// nodes (adding a node makes this element its parent), and covers a range of its file.
	/// </summary>
	[Serializable]
	public abstract partial class LanguageElement : BaseElement, IElement, IElementModifier
	{
		LanguageElement _Parent;
		SourceRange _Range;
		SourceRange _NameRange;
		bool _IsFakeNode;
		bool _HasErrors;
		[NonSerialized]
		DocumentHistorySlice _History;

		protected LanguageElement()
		{
		}

		#region Kind, name and ranges
		public abstract LanguageElementType ElementType { get; }

		public virtual int GetImageIndex()
		{
			return GetImageIndex(ElementType);
		}
		public int ImageIndex { get { return GetImageIndex(); } }

		/// <summary>
		/// The names of the named ancestors and of this element, joined by dots. Solutions,
		/// projects and files do not add to the name.
		/// </summary>
		public virtual string FullName
		{
			get
			{
				string name = Name;
				LanguageElement parent = _Parent;
				if (parent == null || parent is ISourceFile || parent is IProjectElement || parent is ISolutionElement)
					return name;
				string parentFullName = parent.FullName;
				if (string.IsNullOrEmpty(parentFullName))
					return name;
				if (string.IsNullOrEmpty(name))
					return parentFullName;
				return parentFullName + "." + name;
			}
		}
		/// <summary>Where the element stands in the namespace and type tree: its full, dotted name.</summary>
		public string Location { get { return FullName; } }
		/// <summary>The full name with the project's root namespace in front, where it has one.</summary>
		public string RootNamespaceFullName
		{
			get
			{
				string fullName = FullName;
				IProjectElement project = Project;
				if (project == null || !project.HasRootNamespace)
					return fullName;
				if (string.IsNullOrEmpty(fullName))
					return project.RootNamespace;
				return project.RootNamespace + "." + fullName;
			}
		}

		/// <summary>The element's range; with a history set, carried through the edits made since (where its text was replaced as a whole, the new text's).</summary>
		public virtual SourceRange Range { get { return _History == null ? _Range : (SourceRange)_History.TransformWithRecover(_Range); } }
		/// <summary>The range as it was set, before the edits of the history move it.</summary>
		public SourceRange InternalRange { get { return _Range; } }
		public virtual void SetRange(SourceRange range)
		{
			_Range = range;
			// The new range is given as the text stands now: later edits alone move it.
			if (_History != null)
				_History = _History.IsValid ? _History.History.Branch() : null;
		}
		/// <summary>
		/// Ties the element and its subtree to a slice of its document's history, so that their
		/// ranges follow the edits recorded after the slice was taken.
		/// </summary>
		public void SetHistory(DocumentHistorySlice history)
		{
			_History = history;
			foreach (LanguageElement child in EnumerateChildren())
				child.SetHistory(history);
		}
		/// <summary>Ties the element, and its subtree when recursive, to the slice.</summary>
		public void SetHistory(DocumentHistorySlice history, bool recursive)
		{
			if (recursive)
				SetHistory(history);
			else
				_History = history;
		}
		/// <summary>Ties the child nodes from startIndex on (with their subtrees when recursive) to the slice.</summary>
		public void SetHistory(int startIndex, DocumentHistorySlice history, bool recursive)
		{
			for (int i = Math.Max(0, startIndex); i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null)
					child.SetHistory(history, recursive);
			}
		}
		/// <summary>Unties the element from its history: its range stays as it was set.</summary>
		public void ClearHistory()
		{
			if (_History != null)
				_Range = Range;
			_History = null;
		}
		/// <summary>The slice of its document's history the element follows; null when it follows none.</summary>
		protected DocumentHistorySlice HistorySlice { get { return _History; } }
		/// <summary>The range of the element's name; with a history set, carried through the edits made since, as the range is.</summary>
		public virtual SourceRange NameRange
		{
			get { return _History == null ? _NameRange : (SourceRange)_History.Transform(_NameRange); }
			set { _NameRange = value; }
		}
		public void SetNameRange(SourceRange range)
		{
			NameRange = range;
		}
		public int StartLine { get { return Range.Start.Line; } }
		public int StartOffset { get { return Range.Start.Offset; } }
		public int EndLine { get { return Range.End.Line; } }
		public int EndOffset { get { return Range.End.Offset; } }

		/// <summary>Set when the parser could not read this element cleanly.</summary>
		public bool HasErrors
		{
			get { return _HasErrors; }
			set { _HasErrors = value; }
		}
		public bool IsFakeNode { get { return _IsFakeNode; } }
		public void SetFakeNode(bool isFakeNode)
		{
			_IsFakeNode = isFakeNode;
		}
		#endregion

		#region Parent and children
		public LanguageElement Parent { get { return _Parent; } }
		public void SetParent(LanguageElement parent)
		{
			_Parent = parent;
		}

		/// <summary>True when this element is one of its parent's detail nodes, or is marked as one (a comment
		/// attached to an element as its support element).</summary>
		public bool IsDetailNode
		{
			get { return _MarkedDetailNode || _Parent != null && _Parent.DetailNodeCount > 0 && _Parent.DetailNodes.Contains(this); }
			set { _MarkedDetailNode = value; }
		}
		[NonSerialized]
		bool _MarkedDetailNode;

		public void AddNode(LanguageElement node)
		{
			if (node == null)
				return;
			OwnNodes.Add(node);
			node.SetParent(this);
		}
		public void AddDetailNode(LanguageElement node)
		{
			if (node == null || DetailNodeCount > 0 && OwnDetailNodes.Contains(node))
				return;
			OwnDetailNodes.Add(node);
			node.SetParent(this);
		}
		public void AddNodes(NodeList nodes)
		{
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++)
				AddNode(nodes[i] as LanguageElement);
		}
		public void AddDetailNodes(NodeList nodes)
		{
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++)
				AddDetailNode(nodes[i] as LanguageElement);
		}
		public void InsertNode(int index, LanguageElement node)
		{
			if (node == null)
				return;
			OwnNodes.Insert(index, node);
			node.SetParent(this);
		}
		public void InsertDetailNode(int index, LanguageElement node)
		{
			if (node == null)
				return;
			OwnDetailNodes.Insert(index, node);
			node.SetParent(this);
		}
		public void InsertNodes(int index, NodeList nodes)
		{
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement node = nodes[i] as LanguageElement;
				if (node == null)
					continue;
				InsertNode(index, node);
				index++;
			}
		}

		/// <summary>Removes the node from this element's child nodes; it keeps no parent.</summary>
		public void RemoveNode(LanguageElement node)
		{
			if (node == null || NodeCount == 0 || !Nodes.Contains(node))
				return;
			Nodes.Remove(node);
			Detach(node);
		}
		public void RemoveDetailNode(LanguageElement node)
		{
			if (node == null || DetailNodeCount == 0 || !DetailNodes.Contains(node))
				return;
			DetailNodes.Remove(node);
			Detach(node);
		}
		public void RemoveNodes(NodeList nodes)
		{
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++)
				RemoveNode(nodes[i] as LanguageElement);
		}
		/// <summary>Removes all child nodes (the detail nodes stay).</summary>
		public void RemoveAllNodes()
		{
			if (NodeCount == 0)
				return;
			object[] nodes = Nodes.ToArray();
			Nodes.Clear();
			for (int i = 0; i < nodes.Length; i++)
				Detach(nodes[i] as LanguageElement);
		}
		void Detach(LanguageElement node)
		{
			if (node != null && node._Parent == this)
				node._Parent = null;
		}

		/// <summary>Puts <paramref name="newNode"/> where <paramref name="oldNode"/> is among the child nodes.</summary>
		public void ReplaceNode(LanguageElement oldNode, LanguageElement newNode)
		{
			ReplaceIn(Nodes, oldNode, newNode);
		}
		/// <summary>
		/// Puts <paramref name="newNode"/> where <paramref name="oldNode"/> is among the detail nodes;
		/// a part the element keeps in a field of its own points at the new node too.
		/// </summary>
		public void ReplaceDetailNode(LanguageElement oldNode, LanguageElement newNode)
		{
			if (ReplaceIn(DetailNodes, oldNode, newNode))
				ReplaceOwnedReference(oldNode, newNode);
		}
		bool ReplaceIn(NodeList list, LanguageElement oldNode, LanguageElement newNode)
		{
			if (oldNode == null || list.Count == 0)
				return false;
			int index = list.IndexOf(oldNode);
			if (index < 0)
				return false;
			if (newNode == null)
				list.RemoveAt(index);
			else
			{
				list[index] = newNode;
				newNode.SetParent(this);
			}
			Detach(oldNode);
			return true;
		}

		/// <summary>
		/// Called when a child is replaced or removed, so that an element that keeps a child in a
		/// field of its own (a condition, an operand) points the field at the new child (or null).
		/// </summary>
		protected virtual void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
		}

		/// <summary>
		/// Replaces an element by another in its parent, wherever the parent holds it (child
		/// nodes, detail nodes or a field of its own). An element without a parent is left alone.
		/// </summary>
		public static void ReplaceChildElement(LanguageElement oldElement, LanguageElement newElement)
		{
			if (oldElement == null || oldElement == newElement)
				return;
			LanguageElement parent = oldElement.Parent;
			if (parent == null)
				return;
			if (!parent.ReplaceIn(parent.Nodes, oldElement, newElement))
				parent.ReplaceIn(parent.DetailNodes, oldElement, newElement);
			parent.ReplaceOwnedReference(oldElement, newElement);
			if (newElement != null)
				newElement.SetParent(parent);
			parent.Detach(oldElement);
		}
		/// <summary>Replaces a child of this element, wherever it is held, by another.</summary>
		public void ReplaceChild(LanguageElement oldElement, LanguageElement newElement)
		{
			if (oldElement != null && oldElement.Parent == this)
				ReplaceChildElement(oldElement, newElement);
		}
		/// <summary>Removes an element from its parent, wherever the parent holds it.</summary>
		public static void RemoveChildElement(LanguageElement element)
		{
			if (element == null || element.Parent == null)
				return;
			ReplaceChildElement(element, null);
		}
		public void RemoveFromParent()
		{
			RemoveChildElement(this);
		}

		/// <summary>The position of this element in the parent's list that holds it (child or detail nodes); -1 without a parent.</summary>
		public int Index
		{
			get
			{
				if (_Parent == null)
					return -1;
				return (IsDetailNode ? _Parent.DetailNodes : _Parent.Nodes).IndexOf(this);
			}
		}

		/// <summary>
		/// The innermost descendant (child nodes first, then detail nodes) whose range holds the
		/// point; null when no descendant does, even when this element holds it.
		/// </summary>
		public LanguageElement GetChildAt(SourcePoint point)
		{
			LanguageElement result = FindInnermostAt(Nodes, point);
			return result ?? FindInnermostAt(DetailNodes, point);
		}
		public LanguageElement GetChildAt(int line, int offset)
		{
			return GetChildAt(new SourcePoint(line, offset));
		}
		/// <summary>The last child node that ends at or before the point; null when none does.</summary>
		public LanguageElement GetChildBefore(int line, int offset)
		{
			SourcePoint point = new SourcePoint(line, offset);
			LanguageElement result = null;
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && child.Range.End <= point)
					result = child;
			}
			return result;
		}
		/// <summary>The first sibling after this element that starts at or after the point; null when none does.</summary>
		public LanguageElement GetSiblingAfter(int line, int offset)
		{
			SourcePoint point = new SourcePoint(line, offset);
			for (LanguageElement sibling = NextSibling; sibling != null; sibling = sibling.NextSibling)
				if (sibling.Range.Start >= point)
					return sibling;
			return null;
		}
		/// <summary>
		/// The next element in document order: the first child node, else the next sibling, else
		/// the next sibling of the nearest ancestor that has one.
		/// </summary>
		public LanguageElement NextNode
		{
			get
			{
				if (FirstChild != null)
					return FirstChild;
				for (LanguageElement element = this; element != null; element = element._Parent)
					if (element.NextSibling != null)
						return element.NextSibling;
				return null;
			}
		}
		/// <summary>
		/// The innermost element at the point, searched from this one: from the nearest of it and
		/// its parents that holds the point (so a search can start from an element near the point,
		/// such as the one found last time); null when none holds it.
		/// </summary>
		public LanguageElement GetNodeAt(SourcePoint point)
		{
			LanguageElement scope = this;
			while (scope._Parent != null && !scope.Range.Contains(point))
				scope = scope._Parent;
			LanguageElement result = scope.GetChildAt(point);
			if (result == null && scope.Range.Contains(point))
				result = scope;
			return result;
		}
		public LanguageElement GetNodeAt(int line, int offset)
		{
			return GetNodeAt(new SourcePoint(line, offset));
		}
		static LanguageElement FindInnermostAt(NodeList nodes, SourcePoint point)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement child = nodes[i] as LanguageElement;
				if (child == null || !child.Range.Contains(point))
					continue;
				return child.GetChildAt(point) ?? child;
			}
			return null;
		}
		public bool Contains(SourcePoint point)
		{
			return Range.Contains(point);
		}
		public bool Contains(int line, int offset)
		{
			return Range.Contains(line, offset);
		}

		/// <summary>Moves the end of the element's range, keeping its start.</summary>
		public void SetEnd(SourcePoint end)
		{
			SetRange(new SourceRange(Range.Start, end));
		}
		/// <summary>The element ends where the range (a token's) ends.</summary>
		public void SetEnd(SourceRange end)
		{
			SetEnd(end.End);
		}

		/// <summary>
		/// Lets go of the tree below this element, so that a dropped tree holds no references
		/// back: each child is cleaned up in turn, loses its parent, and both node lists are emptied.
		/// </summary>
		public void CleanUpOwnedReferences()
		{
			CleanUpList(NodeCount > 0 ? Nodes : null);
			CleanUpList(DetailNodeCount > 0 ? DetailNodes : null);
		}
		void CleanUpList(NodeList nodes)
		{
			if (nodes == null)
				return;
			object[] children = nodes.ToArray();
			nodes.Clear();
			for (int i = 0; i < children.Length; i++)
			{
				LanguageElement child = children[i] as LanguageElement;
				if (child == null)
					continue;
				child.CleanUpOwnedReferences();
				Detach(child);
			}
		}

		public LanguageElement FirstChild { get { return NodeCount > 0 ? Nodes[0] as LanguageElement : null; } }
		public LanguageElement LastChild { get { return NodeCount > 0 ? Nodes[NodeCount - 1] as LanguageElement : null; } }
		public LanguageElement FirstDetail { get { return DetailNodeCount > 0 ? DetailNodes[0] as LanguageElement : null; } }
		public LanguageElement LastDetail { get { return DetailNodeCount > 0 ? DetailNodes[DetailNodeCount - 1] as LanguageElement : null; } }

		/// <summary>The next element in the parent's list that holds this one (child or detail nodes).</summary>
		public LanguageElement NextSibling { get { return GetSibling(1); } }
		public LanguageElement PreviousSibling { get { return GetSibling(-1); } }
		LanguageElement GetSibling(int step)
		{
			if (_Parent == null)
				return null;
			NodeList list = IsDetailNode ? _Parent.DetailNodes : _Parent.Nodes;
			int index = list.IndexOf(this);
			if (index < 0)
				return null;
			index += step;
			if (index < 0 || index >= list.Count)
				return null;
			return list[index] as LanguageElement;
		}

		/// <summary>The nearest ancestor of one of the given kinds.</summary>
		public LanguageElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
			{
				LanguageElementType parentType = parent.ElementType;
				if (parentType == type)
					return parent;
				if (types != null && Array.IndexOf(types, parentType) >= 0)
					return parent;
			}
			return null;
		}
		public bool IsParentedBy(IElement element)
		{
			if (element == null)
				return false;
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent == element)
					return true;
			return false;
		}

		/// <summary>The first element with this name in the subtree (detail nodes, then child nodes), depth first.</summary>
		public LanguageElement FindChildByName(string name)
		{
			foreach (LanguageElement child in EnumerateChildren())
			{
				if (child.Name == name)
					return child;
				LanguageElement found = child.FindChildByName(name);
				if (found != null)
					return found;
			}
			return null;
		}
		/// <summary>The first direct child (detail nodes, then child nodes) of the given kind.</summary>
		public LanguageElement FindChildByElementType(LanguageElementType type)
		{
			foreach (LanguageElement child in EnumerateChildren())
				if (child.ElementType == type)
					return child;
			return null;
		}

		protected IEnumerable<LanguageElement> EnumerateChildren()
		{
			for (int i = 0; i < DetailNodeCount; i++)
			{
				LanguageElement child = DetailNodes[i] as LanguageElement;
				if (child != null)
					yield return child;
			}
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null)
					yield return child;
			}
		}

		/// <summary>Hands each direct child (detail nodes, then child nodes) to the visitor.</summary>
		public virtual void Accept(IElementVisitor visitor)
		{
			if (visitor == null)
				return;
			foreach (LanguageElement child in EnumerateChildren())
				visitor.Visit(child);
		}

		/// <summary>The source file this element belongs to: the nearest file among itself and its ancestors.</summary>
		public SourceFile FileNode
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
				{
					SourceFile file = element as SourceFile;
					if (file != null)
						return file;
				}
				return null;
			}
		}
		public virtual IProjectElement Project
		{
			get
			{
				for (LanguageElement element = _Parent; element != null; element = element._Parent)
				{
					IProjectElement project = element as IProjectElement;
					if (project != null)
						return project;
				}
				SourceFile file = FileNode;
				return file != null && file != this ? file.Project : null;
			}
		}
		public virtual ISolutionElement Solution
		{
			get
			{
				for (LanguageElement element = _Parent; element != null; element = element._Parent)
				{
					ISolutionElement solution = element as ISolutionElement;
					if (solution != null)
						return solution;
				}
				IProjectElement project = Project;
				return project != null && project != this ? project.Solution : null;
			}
		}
		#endregion

		#region Family
		/// <summary>The nearest method, accessor or event accessor among itself and its ancestors.</summary>
		public IElement ParentMethodOrAccessor
		{
			get
			{
				if (IsMethodOrAccessor(ElementType))
					return this;
				return GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet,
					LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise);
			}
		}
		static bool IsMethodOrAccessor(LanguageElementType type)
		{
			return type == LanguageElementType.Method || type == LanguageElementType.PropertyAccessorGet || type == LanguageElementType.PropertyAccessorSet
				|| type == LanguageElementType.EventAdd || type == LanguageElementType.EventRemove || type == LanguageElementType.EventRaise;
		}
		/// <summary>The enclosing method; failing that the enclosing property; failing that the enclosing event.</summary>
		public IElement ParentMethodOrPropertyOrEvent
		{
			get
			{
				return (IElement)GetParent(LanguageElementType.Method)
					?? (IElement)GetParent(LanguageElementType.Property)
					?? GetParent(LanguageElementType.Event);
			}
		}
		[DefaultValue(false)]
		public virtual bool CompletesPrevious { get { return false; } }
		/// <summary>True for elements read from a referenced assembly rather than from source.</summary>
		public virtual bool InReferencedAssembly { get { return _Parent != null && _Parent.InReferencedAssembly; } }
		public virtual bool IsMember { get { return false; } }
		public virtual bool IsNestedType { get { return false; } }
		public virtual bool IsTypeDeclaration { get { return false; } }
		/// <summary>True for elements that introduce a name: namespaces, types, members (variables and parameters included), type parameters and labels.</summary>
		public bool DeclaresIdentifier
		{
			get { return this is IMemberElement || this is ITypeElement || this is INamespaceElement || this is ITypeParameter || this is ILabelStatement; }
		}
		/// <summary>The type name a declaration stands for: a member's declared type, a type's full name; empty for other elements.</summary>
		public string GetTypeName()
		{
			Member member = this as Member;
			if (member != null)
				return member.MemberType ?? "";
			if (this is ITypeElement)
				return FullName ?? "";
			return "";
		}
		/// <summary>True when this element lies inside <paramref name="scope"/> (or is it), so a name declared in that scope can be seen here.</summary>
		public bool IsVisibleFrom(LanguageElement scope)
		{
			return scope != null && (scope == this || IsParentedBy(scope));
		}
		#endregion

		#region Clone
		protected override void ResetTreeLinks()
		{
			base.ResetTreeLinks();
			_Parent = null;
		}
		/// <summary>
		/// Copies the ranges and flags and clones the detail nodes, and the child nodes unless the
		/// options leave them out (CloneNodes off, or CloneUpToMembers and this is a member).
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LanguageElement element = source as LanguageElement;
			if (element == null)
				return;
			_Range = element._Range;
			_NameRange = element._NameRange;
			_IsFakeNode = element._IsFakeNode;
			IsRemoved = element.IsRemoved;
			for (int i = 0; i < element.DetailNodeCount; i++)
				AddDetailNode(CloneNode(element.DetailNodes[i] as LanguageElement, options));
			bool cloneNodes = options.CloneNodes && !(options.CloneUpToMembers && element.IsMember);
			if (cloneNodes)
				for (int i = 0; i < element.NodeCount; i++)
					AddNode(CloneNode(element.Nodes[i] as LanguageElement, options));
		}
		static LanguageElement CloneNode(LanguageElement node, ElementCloneOptions options)
		{
			return node == null ? null : node.Clone(options) as LanguageElement;
		}
		/// <summary>
		/// For a clone made from <paramref name="source"/>: the clone's node that stands where
		/// <paramref name="sourceNode"/> stands in the source (same list, same index).
		/// </summary>
		protected LanguageElement GetClonedNode(LanguageElement source, LanguageElement sourceNode)
		{
			if (source == null || sourceNode == null)
				return null;
			int index = source.DetailNodeCount > 0 ? source.DetailNodes.IndexOf(sourceNode) : -1;
			if (index >= 0)
				return index < DetailNodeCount ? DetailNodes[index] as LanguageElement : null;
			index = source.NodeCount > 0 ? source.Nodes.IndexOf(sourceNode) : -1;
			if (index >= 0)
				return index < NodeCount ? Nodes[index] as LanguageElement : null;
			return null;
		}
		#endregion

		#region IElement
		IElement IElement.Parent { get { return _Parent; } }
		IElementCollection IElement.Children
		{
			get
			{
				IElementCollection result = new IElementCollection();
				foreach (LanguageElement child in EnumerateChildren())
					result.Add(child);
				return result;
			}
		}
		IEnumerable<IElement> IElement.AllChildren
		{
			get
			{
				foreach (LanguageElement child in EnumerateChildren())
					yield return child;
			}
		}
		IElementCollection IElement.CodeChildren { get { return new IElementCollection(Nodes); } }
		IElement IElement.NextSibling { get { return NextSibling; } }
		IElement IElement.PreviousSibling { get { return PreviousSibling; } }
		ISourceFileCollection IElement.Files
		{
			get
			{
				SourceFile file = FileNode;
				return new SourceFileList(file);
			}
		}
		ISourceFile IElement.FirstFile { get { return FileNode; } }
		ITextRangeCollection IElement.Ranges { get { return new TextRangeCollection(new TextRange[] { Range }); } }
		TextRange IElement.FirstRange { get { return Range; } }
		ITextRangeCollection IElement.NameRanges { get { return new TextRangeCollection(new TextRange[] { NameRange }); } }
		TextRange IElement.FirstNameRange { get { return NameRange; } }
		IElement IElement.Clone() { return (IElement)Clone(); }
		IElement IElement.Clone(ElementCloneOptions options) { return Clone(options) as IElement; }
		IElement IElement.FindChildByName(string name) { return FindChildByName(name); }
		IElement IElement.GetParent(LanguageElementType type, params LanguageElementType[] types) { return GetParent(type, types); }
		public LanguageElement ToLanguageElement() { return this; }

		/// <summary>The file an element of the full model is in, as a one-item collection (empty without a file).</summary>
		sealed class SourceFileList : ISourceFileCollection
		{
			readonly SourceFile _File;
			public SourceFileList(SourceFile file) { _File = file; }
			public int Count { get { return _File == null ? 0 : 1; } }
			public ISourceFile this[int index]
			{
				get
				{
					if (index != 0 || _File == null)
						throw new ArgumentOutOfRangeException("index");
					return _File;
				}
			}
			public IEnumerator GetEnumerator()
			{
				if (_File != null)
					yield return _File;
			}
		}
		#endregion

		#region IElementModifier
		void IElementModifier.SetParent(IElement parent) { SetParent(parent as LanguageElement); }
		void IElementModifier.SetName(string name) { Name = name; }
		void IElementModifier.InsertChild(int index, IElement child) { InsertNode(index, child as LanguageElement); }
		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode)
		{
			LanguageElement oldElement = oldNode as LanguageElement;
			if (oldElement != null && oldElement.Parent == this)
				ReplaceChildElement(oldElement, newNode as LanguageElement);
		}
		#endregion
	}
}
