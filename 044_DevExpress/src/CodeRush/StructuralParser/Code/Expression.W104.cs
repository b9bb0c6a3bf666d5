namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Expression
	{
		/// <summary>
		/// The first element of the dotted expression this one heads: its qualifier's qualifier and so
		/// on down to the innermost (a in a.b.c); itself when it has no qualifier.
		/// </summary>
		public Expression GetStartElement()
		{
			Expression result = this;
			IHasQualifier qualified = result as IHasQualifier;
			while (qualified != null && qualified.Qualifier != null)
			{
				result = qualified.Qualifier;
				qualified = result as IHasQualifier;
			}
			return result;
		}
		/// <summary>
		/// The whole dotted expression this one qualifies: the outermost expression whose qualifier
		/// chain reaches it (a.b.c for a); itself when it qualifies nothing.
		/// </summary>
		public Expression GetEndElement()
		{
			Expression result = this;
			for (Expression parent = result.Parent as Expression; parent != null; parent = parent.Parent as Expression)
			{
				if (!IsInQualifierChain(parent as IHasQualifier, this))
					break;
				result = parent;
			}
			return result;
		}
		static bool IsInQualifierChain(IHasQualifier qualified, Expression target)
		{
			while (qualified != null && qualified.Qualifier != null)
			{
				if (qualified.Qualifier == target)
					return true;
				qualified = qualified.Qualifier as IHasQualifier;
			}
			return false;
		}
	}
}
