using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The location (full name) with the project's root namespace in front, where it has one.</summary>
		public string RootNamespaceLocation { get { return RootNamespaceFullName; } }
		/// <summary>Whether the other element has the same parent as this one.</summary>
		public bool IsSibling(LanguageElement other)
		{
			return other != null && other != this && other.Parent == Parent;
		}
		/// <summary>The element's range carried through the document's edits since it was parsed (Range).</summary>
		public SourceRange RecoveredRange { get { return Range; } }

		/// <summary>The element's direct children: its detail nodes, then its nodes.</summary>
		public IEnumerable<IElement> AllChildren
		{
			get
			{
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is IElement)
						yield return (IElement)DetailNodes[i];
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is IElement)
						yield return (IElement)Nodes[i];
			}
		}

		bool HasParentOfType(LanguageElementType type)
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent.ElementType == type)
					return true;
			return false;
		}
		/// <summary>The first child node that is not a comment (a comment too, with includeComments).</summary>
		public LanguageElement GetFirstCodeChild(bool includeComments)
		{
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && (includeComments || !(child is Comment)))
					return child;
			}
			return null;
		}
		/// <summary>Whether the element stands in a method's body.</summary>
		public bool InsideMethod { get { return HasParentOfType(LanguageElementType.Method); } }
		/// <summary>Whether the element stands in a property (its accessors).</summary>
		public bool InsideProperty { get { return HasParentOfType(LanguageElementType.Property); } }
		/// <summary>Whether the element stands in an event (its accessors).</summary>
		public bool InsideEvent { get { return HasParentOfType(LanguageElementType.Event); } }

		/// <summary>
		/// The nearest enclosing loop, or the finally block that a jump can't leave; null when
		/// the enclosing member comes first.
		/// </summary>
		public LanguageElement GetParentLoopOrFinallyTarget()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent.IsLoop || parent.ElementType == LanguageElementType.Finally)
					return parent;
				if (parent is Member)
					return null;
			}
			return null;
		}

		/// <summary>
		/// The element, or its ancestor, that stands directly in the enclosing method or property
		/// accessor (a statement of the body); null outside one.
		/// </summary>
		public LanguageElement GetFirstLevelParentInParentMethodOrProperty()
		{
			LanguageElement scope = GetParentMethodOrPropertyAccessor();
			if (scope == null)
				return null;
			LanguageElement current = this;
			while (current != null && current.Parent != scope)
				current = current.Parent;
			return current;
		}

		/// <summary>Where the element stands: its file and start, as "path(line,column)"; null out of a file.</summary>
		public string GetFileLocation()
		{
			SourceFile file = FileNode;
			if (file == null)
				return null;
			return string.Format("{0}({1},{2})", file.Name, StartLine, StartOffset);
		}
	}
}
