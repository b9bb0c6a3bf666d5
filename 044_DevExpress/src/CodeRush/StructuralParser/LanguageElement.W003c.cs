namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The interface the element is declared in: its nearest enclosing class, interface or struct when that is an interface, else null.</summary>
		public Interface GetParentInterface()
		{
			return GetParentClassInterfaceOrStruct() as Interface;
		}
		/// <summary>Whether the element is declared in an interface (a member there has no body of its own).</summary>
		public bool InsideInterface { get { return GetParentInterface() != null; } }
	}
}
