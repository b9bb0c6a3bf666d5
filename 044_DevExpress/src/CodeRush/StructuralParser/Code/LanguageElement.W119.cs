namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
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
