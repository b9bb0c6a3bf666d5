namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>The property accessor (get or set) this element is in, or null; as GetParentEventAccessor.</summary>
		public PropertyAccessor GetParentPropertyAccessor() { return Parent == null ? null : Parent.GetPropertyAccessor(); }

		/// <summary>
		/// The element whose body holds the statement this element stands in: the nearest statement with a body, anonymous
		/// method or member with code (split initialization from declaration scans its nodes); see GetParentCodeBlock.
		/// </summary>
		public LanguageElement GetParentingStatementParent()
		{
			return GetParentCodeBlock();
		}

		/// <summary>
		/// The nearest try block this element stands in (not its catch or finally), within its method; or null. Inline
		/// Result reads it beside ParentLoop: an assignment there becomes a return only when a break follows it.
		/// </summary>
		public LanguageElement ParentTryBlock
		{
			get
			{
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				{
					if (parent is Try)
						return parent;
					if (parent is AnonymousMethodExpression || IsCodeBlockMember(parent.ElementType))
						return null;
				}
				return null;
			}
		}
	}
}
