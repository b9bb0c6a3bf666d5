namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class FlowBreak
	{
		/// <summary>
		/// Where the jump goes on: the statement after the loop or switch a break (or an exit of
		/// one) leaves, the loop a continue goes back to, the member a return (or an exit of a
		/// member) leaves, the label of a goto; null for a throw or when nothing encloses it.
		/// </summary>
		public LanguageElement FindTarget()
		{
			if (this is Continue)
				return GetParentLoopOrFinallyTarget();
			if (this is Goto)
				return FindLabel(((Goto)this).Label);
			if (this is Return)
				return FindEnclosing(e => e is Member);
			Exit exit = this as Exit;
			if (exit != null)
			{
				LanguageElement left = FindEnclosing(exit.MatchesExitKind);
				return left is Member ? left : GetStatementAfter(left);
			}
			if (this is Break)
				return GetStatementAfter(FindEnclosing(e => e.IsLoop || e.ElementType == LanguageElementType.Switch));
			return null;
		}
		LanguageElement FindEnclosing(System.Predicate<LanguageElement> match)
		{
			for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (match(parent))
					return parent;
				if (parent is Member)
					return null;
			}
			return null;
		}
		/// <summary>
		/// The statement that runs after the element: its next sibling, else, going up, the
		/// enclosing loop (which goes on) or member (which ends).
		/// </summary>
		static LanguageElement GetStatementAfter(LanguageElement element)
		{
			while (element != null)
			{
				if (element.NextNode != null)
					return element.NextNode;
				element = element.Parent;
				if (element == null || element.IsLoop || element is Member)
					return element;
			}
			return null;
		}
		LanguageElement FindLabel(string name)
		{
			LanguageElement member = FindEnclosing(e => e is Member);
			if (member == null || string.IsNullOrEmpty(name))
				return null;
			foreach (LanguageElement label in new ElementEnumerable(member, typeof(Label), true))
				if (label.Name == name)
					return label;
			return null;
		}
	}
}
