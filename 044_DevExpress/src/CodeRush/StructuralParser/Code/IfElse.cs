namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An If or an Else, as inline method takes the statement that holds a call: either may be written on one
	/// line (Visual Basic's If a Then b Else c), which the code generator writes without End If while IsOneLine holds.
	/// </summary>
	public interface IfElse
	{
		bool IsOneLine { get; set; }
	}

	public partial class If : IfElse
	{
	}

	public partial class Else : IfElse
	{
	}
}
