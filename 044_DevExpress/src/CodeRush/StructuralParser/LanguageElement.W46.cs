namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>The first element with this name among the children (detail nodes, then child nodes), and, when
		/// <paramref name="recursive"/>, in their subtrees, depth first.</summary>
		public LanguageElement FindChildByName(string name, bool recursive)
		{
			if (recursive)
				return FindChildByName(name);
			foreach (LanguageElement child in EnumerateChildren())
				if (child.Name == name)
					return child;
			return null;
		}
	}
}
