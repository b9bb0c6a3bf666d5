using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	/// <summary>
	/// One declarator group of a C++ type as CppHelperCodeGen writes it: the pointer and reference
	/// tokens of its levels (TypeValue, outermost first), the bounds of its native array levels
	/// (TypeArray), and the kind and rank of a managed array.
	/// </summary>
	public class VariableTypePriority
	{
		readonly ArrayList _TypeValue = new ArrayList();
		readonly ArrayList _TypeArray = new ArrayList();

		public ArrayList TypeValue { get { return _TypeValue; } }
		public ArrayList TypeArray { get { return _TypeArray; } }
		public GCReferenceType GcType { get; set; }
		public int GcRank { get; set; }
	}
}
