namespace DevExpress.CodeRush.StructuralParser
{
	public partial class BaseVariable
	{
		/// <summary>C++: the first variable of the declaration list this one is declared in (int a, b: a for b).</summary>
		public BaseVariable AncestorVariable { get; private set; }
		public void SetAncestorVariable(BaseVariable variable)
		{
			AncestorVariable = variable;
		}
		/// <summary>C++: the width of a bit field (int flag : 1), or null.</summary>
		public Expression BitFieldWidth { get; set; }
		/// <summary>C++/CLI: a field declared as an event (__event Handler* h;).</summary>
		public bool IsEvent { get; set; }
	}
}
