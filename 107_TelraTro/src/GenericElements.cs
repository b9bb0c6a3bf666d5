using System.Collections;

namespace TelraTro
{
	/// <summary>A parameter of a C++/CLI generic type as written: its name and its constraints (its detail nodes).</summary>
	public class GenericElements
	{
		readonly ArrayList _GenericNodes = new ArrayList();

		public string Name { get; set; }
		public ArrayList GenericNodes { get { return _GenericNodes; } }
	}
}
