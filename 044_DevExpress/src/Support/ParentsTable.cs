using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	/// <summary>
	/// Hands out positional names for the variables of the block that starts at StartElement: the
	/// first variable added gets the first name, the next the second, and a variable added again
	/// keeps its name. Two blocks that differ only in their variables' names get the same names.
	/// </summary>
	public class ParentsTable {
		const string STR_NamePrefix = "__var";
		readonly IElement _StartElement;
		readonly Dictionary<IElement, string> _Names = new Dictionary<IElement, string>();

		public ParentsTable(IElement startElement) {
			_StartElement = startElement;
		}

		public string AddElement(IElement element) {
			string name;
			if (_Names.TryGetValue(element, out name))
				return name;
			name = STR_NamePrefix + (_Names.Count + 1);
			_Names.Add(element, name);
			return name;
		}

		public IElement StartElement { get { return _StartElement; } }
	}
}
