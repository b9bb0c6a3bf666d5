using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The part of LanguageElement that serves code elements (statements and expressions): the
	/// walk up to the enclosing statement, and the plumbing that keeps an element's own parts (an
	/// operand, a condition, the arguments) in its detail nodes, in their order.
	/// </summary>
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The nearest ancestor that is a statement or a variable (a local, a field, a parameter),
		/// or null. The element itself is not considered.
		/// </summary>
		public LanguageElement GetParentStatementOrVariable()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is IStatement || parent is IBaseVariable)
					return parent;
			return null;
		}
		IElement IElement.GetParentStatementOrVariable()
		{
			return GetParentStatementOrVariable();
		}

		/// <summary>The nearest ancestor that is a statement with a body (if, loop, try, block, ...), or null.</summary>
		public LanguageElement GetParentParentingStatement()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is ParentingStatement)
					return parent;
			return null;
		}
		/// <summary>
		/// The nearest ancestor whose body holds code: a statement with a body, an anonymous
		/// method, or a method, accessor or property. For a condition this is the statement whose
		/// condition it is.
		/// </summary>
		public LanguageElement GetParentCodeBlock()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is ParentingStatement || parent is AnonymousMethodExpression || IsCodeBlockMember(parent.ElementType))
					return parent;
			return null;
		}
		static bool IsCodeBlockMember(LanguageElementType type)
		{
			return type == LanguageElementType.Method || type == LanguageElementType.NestedMethod || type == LanguageElementType.Property
				|| type == LanguageElementType.PropertyAccessorGet || type == LanguageElementType.PropertyAccessorSet
				|| type == LanguageElementType.EventAdd || type == LanguageElementType.EventRemove || type == LanguageElementType.EventRaise;
		}
		/// <summary>The nearest loop (for, foreach, while, do) this element is in, within its method; or null.</summary>
		public LanguageElement ParentLoop
		{
			get
			{
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				{
					if (parent is For || parent is ForEach || parent is While || parent is Do)
						return parent;
					if (parent is AnonymousMethodExpression || IsCodeBlockMember(parent.ElementType))
						return null;
				}
				return null;
			}
		}
		/// <summary>True for a loop (for, foreach, while, do).</summary>
		public bool IsLoop
		{
			get { return this is For || this is ForEach || this is While || this is Do; }
		}
		/// <summary>True when the range lies within the element's range.</summary>
		public bool Contains(SourceRange range)
		{
			return Range.Contains(range);
		}
		/// <summary>The method this element is, or is in; null outside a method.</summary>
		public Method GetMethod()
		{
			return this as Method ?? GetParent(LanguageElementType.Method) as Method;
		}
		/// <summary>The nearest element of the kind among this element and its ancestors; null when there is none.</summary>
		T GetSelfOrParent<T>() where T : LanguageElement
		{
			for (LanguageElement element = this; element != null; element = element.Parent)
			{
				T result = element as T;
				if (result != null)
					return result;
			}
			return null;
		}
		public Class GetClass() { return GetSelfOrParent<Class>(); }
		public ManagedClass GetManagedClass() { return GetSelfOrParent<ManagedClass>(); }
		public ValueClass GetValueClass() { return GetSelfOrParent<ValueClass>(); }
		public Struct GetStruct() { return GetSelfOrParent<Struct>(); }
		public ManagedStruct GetManagedStruct() { return GetSelfOrParent<ManagedStruct>(); }
		public ValueStruct GetValueStruct() { return GetSelfOrParent<ValueStruct>(); }
		public Interface GetInterface() { return GetSelfOrParent<Interface>(); }
		public InterfaceClass GetInterfaceClass() { return GetSelfOrParent<InterfaceClass>(); }
		public InterfaceStruct GetInterfaceStruct() { return GetSelfOrParent<InterfaceStruct>(); }
		public Namespace GetNamespace() { return GetSelfOrParent<Namespace>(); }
		public Property GetProperty() { return GetSelfOrParent<Property>(); }
		public PropertyAccessor GetPropertyAccessor() { return GetSelfOrParent<PropertyAccessor>(); }
		public Event GetEvent() { return GetSelfOrParent<Event>(); }
		public EventAccessor GetEventAccessor() { return GetSelfOrParent<EventAccessor>(); }
		public EventAccessor GetParentEventAccessor() { return Parent == null ? null : Parent.GetEventAccessor(); }
		public AnonymousMethodExpression GetAnonymousExpression() { return GetSelfOrParent<AnonymousMethodExpression>(); }
		/// <summary>The innermost statement with child statements (a block, a loop, an if) under this element that holds the point.</summary>
		public ParentingStatement GetNearestParentingStatement(SourcePoint point)
		{
			LanguageElement start = GetChildAt(point);
			return start == null ? this as ParentingStatement : start.GetSelfOrParent<ParentingStatement>();
		}
		/// <summary>True when this element is an ancestor of the given one.</summary>
		public bool Parents(LanguageElement element)
		{
			return element != null && element.IsParentedBy(this);
		}
		/// <summary>The nearest anonymous method or lambda this element is in, or null.</summary>
		public AnonymousMethodExpression GetParentAnonymousExpression()
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent is AnonymousMethodExpression)
					return (AnonymousMethodExpression)parent;
			return null;
		}
		/// <summary>
		/// The next sibling that is a statement of its own: comments are passed over, and so are
		/// the else, catch and finally parts that complete this element. Null when none follows.
		/// </summary>
		public LanguageElement NextStandaloneCodeSibling()
		{
			LanguageElement sibling = NextCodeSibling;
			while (sibling != null && sibling.CompletesPrevious)
				sibling = sibling.NextCodeSibling;
			return sibling;
		}
		/// <summary>The range of the element together with the comments written just before it.</summary>
		public SourceRange GetFullBlockRange()
		{
			SourceRange result = Range;
			for (LanguageElement sibling = PreviousSibling; sibling != null && !IsCode(sibling); sibling = sibling.PreviousSibling)
				result = SourceRange.Union(sibling.Range, result);
			return result;
		}
		/// <summary>
		/// Puts several detail nodes where one stands: the old node goes (from the part that held
		/// it too), and the new ones that are not yet detail nodes take its place, in order.
		/// </summary>
		public void ReplaceDetailNode(LanguageElement oldNode, NodeList newNodes)
		{
			if (oldNode == null || DetailNodeCount == 0)
				return;
			int index = DetailNodes.IndexOf(oldNode);
			if (index < 0)
				return;
			ReplaceChildElement(oldNode, null);
			index = Math.Min(index, DetailNodeCount);
			if (newNodes == null)
				return;
			foreach (object item in newNodes)
			{
				LanguageElement node = item as LanguageElement;
				if (node == null || DetailNodes.Contains(node))
					continue;
				InsertDetailNode(index++, node);
			}
		}
		/// <summary>Removes the child nodes from the index to the end.</summary>
		public void RemoveNodesFromIndex(int index)
		{
			for (int i = NodeCount - 1; i >= index && i >= 0; i--)
				RemoveNode(Nodes[i] as LanguageElement);
		}
		/// <summary>Marks the element as made up by the parser (not written in the code); the same flag as SetFakeNode.</summary>
		public void SetFakeFlag(bool isFake)
		{
			SetFakeNode(isFake);
		}

		/// <summary>True when the element is one of this element's detail nodes, or inside one.</summary>
		public bool HasInDetails(LanguageElement element)
		{
			for (; element != null; element = element.Parent)
				if (element.Parent == this)
					return element.IsDetailNode;
			return false;
		}

		/// <summary>The next sibling that is code (comments are passed over), or null.</summary>
		public LanguageElement NextCodeSibling
		{
			get
			{
				LanguageElement sibling = NextSibling;
				while (sibling != null && !IsCode(sibling))
					sibling = sibling.NextSibling;
				return sibling;
			}
		}
		public LanguageElement PreviousCodeSibling
		{
			get
			{
				LanguageElement sibling = PreviousSibling;
				while (sibling != null && !IsCode(sibling))
					sibling = sibling.PreviousSibling;
				return sibling;
			}
		}
		/// <summary>The first child node that is code, or null.</summary>
		public LanguageElement GetFirstCodeChild()
		{
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && IsCode(child))
					return child;
			}
			return null;
		}
		static bool IsCode(LanguageElement element)
		{
			LanguageElementType type = element.ElementType;
			return (element is CodeElement || element is XmlNode || element is BaseCssElement) && type != LanguageElementType.Comment && type != LanguageElementType.XmlDocComment;
		}

		#region Own parts
		/// <summary>
		/// Hands the element's own parts (fields that hold child elements, and the items of its
		/// owned lists) in the order they stand in the code. They are kept as the first detail
		/// nodes, so that walks, clones and replacements see them.
		/// </summary>
		protected virtual void GetOwnedParts(List<LanguageElement> parts)
		{
		}
		/// <summary>Puts the own parts at the front of the detail nodes, in order; other detail nodes follow.</summary>
		protected void UpdateOwnedParts()
		{
			List<LanguageElement> parts = new List<LanguageElement>();
			GetOwnedParts(parts);
			parts.RemoveAll(delegate(LanguageElement part) { return part == null; });
			List<object> others = new List<object>();
			for (int i = 0; i < DetailNodeCount; i++)
				if (!parts.Contains(DetailNodes[i] as LanguageElement))
					others.Add(DetailNodes[i]);
			NodeList details = OwnDetailNodes;
			details.Clear();
			foreach (LanguageElement part in parts)
			{
				details.Add(part);
				part.SetParent(this);
			}
			details.AddRange(others);
		}
		/// <summary>Points a field at a new part: the old part is detached, the new one owned.</summary>
		protected void SetOwnedPart<T>(ref T field, T value) where T : LanguageElement
		{
			if (field == value)
				return;
			if (field != null)
				RemoveDetailNode(field);
			field = value;
			UpdateOwnedParts();
		}
		/// <summary>Called by an owned list when an item comes or goes.</summary>
		internal void OnOwnedListChanged(object removedItem)
		{
			LanguageElement removed = removedItem as LanguageElement;
			if (removed != null)
				RemoveDetailNode(removed);
			UpdateOwnedParts();
		}
		/// <summary>A list of parts for the clone, holding the clone's copies of the source list's items.</summary>
		protected T CloneOwnedList<T>(LanguageElement source, T sourceList) where T : ExpressionCollection, new()
		{
			T result = CreateOwnedList<T>();
			if (sourceList == null)
				return result;
			for (int i = 0; i < sourceList.Count; i++)
			{
				Expression copy = GetClonedNode(source, sourceList[i]) as Expression;
				if (copy != null)
					result.AddWithoutNotify(copy);
			}
			return result;
		}
		/// <summary>A new list of parts that reports its changes to this element.</summary>
		protected T CreateOwnedList<T>() where T : ExpressionCollection, new()
		{
			T result = new T();
			result.SetOwner(this);
			return result;
		}
		/// <summary>
		/// For ReplaceOwnedReference: the list's item at the index becomes the new element (or
		/// goes, for null). The detail nodes have already been changed by the caller.
		/// </summary>
		protected static void ReplaceInOwnedList(ExpressionCollection list, int index, Expression newElement)
		{
			list.ReplaceWithoutNotify(index, newElement);
		}
		/// <summary>Fills an owned list with the given items (a list handed to a setter is copied, not kept).</summary>
		protected void FillOwnedList(ExpressionCollection list, ICollection items)
		{
			if (list == items)
				return;
			list.Clear();
			if (items != null)
				list.AddRange(items);
		}
		#endregion

		#region Comparison
		/// <summary>
		/// True when the other element holds the same data of its own (an operator, a literal's
		/// value) as this one. Names, kinds and children are compared by the caller.
		/// </summary>
		protected internal virtual bool HasSameDataAs(LanguageElement other)
		{
			return true;
		}
		/// <summary>
		/// True when both elements are of the same class and name, hold the same data and their
		/// detail nodes and child nodes are identical in turn. Ranges do not count.
		/// </summary>
		internal static bool AreIdentical(LanguageElement first, LanguageElement second)
		{
			if (first == second)
				return true;
			if (first == null || second == null)
				return false;
			if (first.GetType() != second.GetType() || first.Name != second.Name || !first.HasSameDataAs(second))
				return false;
			return AreIdentical(first.DetailNodes, second.DetailNodes) && AreIdentical(first.Nodes, second.Nodes);
		}
		static bool AreIdentical(NodeList first, NodeList second)
		{
			if (first.Count != second.Count)
				return false;
			for (int i = 0; i < first.Count; i++)
				if (!AreIdentical(first[i] as LanguageElement, second[i] as LanguageElement))
					return false;
			return true;
		}
		#endregion

		#region Documentation, support lists, variables and complexity
		/// <summary>
		/// True for the elements an XML doc comment can be written for: types and the members of a
		/// type (methods, properties, events, fields, enum items); not locals or parameters.
		/// </summary>
		public bool CanBeDocumented
		{
			get
			{
				if (this is ITypeElement)
					return true;
				if (!(this is IMemberElement) || this is Param)
					return false;
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				{
					if (parent is ITypeElement)
						return true;
					// A field of a declaration of several (int a, b;) stands in that declaration.
					if (!(parent is IMemberElement) || parent is IMethodElement || parent is IPropertyElement)
						return false;
				}
				return false;
			}
		}
		/// <summary>The nearest element, this one or an ancestor, that CanBeDocumented; null for none.</summary>
		public LanguageElement GetElementThatCanBeDocumented()
		{
			LanguageElement element = this;
			while (element != null && !element.CanBeDocumented)
				element = element.Parent;
			return element;
		}
		/// <summary>The roots of the regions, compiler directives and the string literals of this element's file (nulls without a file).</summary>
		public void GetSourceFileSupportLists(out RegionDirective regionRootNode, out TextStringCollection textStrings, out CompilerDirective compilerDirectiveRootNode)
		{
			SourceFile file = FileNode;
			regionRootNode = file == null ? null : file.RegionRootNode;
			textStrings = file == null ? null : file.TextStrings;
			compilerDirectiveRootNode = file == null ? null : file.CompilerDirectiveRootNode;
		}
		/// <summary>Enumerates every element below this one (detail nodes, then child nodes, each with its own subtree), depth first.</summary>
		public IEnumerator GetEnumerator()
		{
			foreach (IElement element in SourceModelUtils.GetAllChildrenEnumerator(this, null))
				yield return element;
		}
		/// <summary>Every variable declared within this element (locals, fields, implicit and loop variables), parameters left out, in tree order.</summary>
		public LanguageElementCollection AllVariables
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				foreach (LanguageElement element in this)
					if (element is BaseVariable && !(element is Param))
						result.Add(element);
				return result;
			}
		}
		/// <summary>
		/// A measure of how hard the code within this element is to maintain: each element below it
		/// weighs by its kind (branches and loops most, then calls, operators and assignments, then
		/// other statements and references), and weighs more the deeper it is nested in statements
		/// that hold a body.
		/// </summary>
		public int GetMaintenanceComplexity()
		{
			return GetMaintenanceComplexity(this, 0);
		}
		static int GetMaintenanceComplexity(LanguageElement element, int nesting)
		{
			int result = 0;
			foreach (NodeList list in new NodeList[] { element.DetailNodeCount > 0 ? element.DetailNodes : null, element.NodeCount > 0 ? element.Nodes : null })
			{
				if (list == null)
					continue;
				for (int i = 0; i < list.Count; i++)
				{
					LanguageElement child = list[i] as LanguageElement;
					if (child == null || child is Comment)
						continue;
					int weight = GetComplexityWeight(child);
					result += weight * (1 + nesting);
					result += GetMaintenanceComplexity(child, child is ParentingStatement ? nesting + 1 : nesting);
				}
			}
			return result;
		}
		static int GetComplexityWeight(LanguageElement element)
		{
			if (element is ParentingStatement)
				return element is Block ? 1 : 3;
			if (element is MethodCallExpression || element is MethodCall || element is ObjectCreationExpression)
				return 3;
			if (element is BinaryOperatorExpression || element is UnaryOperatorExpression || element is Assignment)
				return 2;
			if (element is Statement || element is Expression)
				return 1;
			return 0;
		}
		#endregion
	}
}