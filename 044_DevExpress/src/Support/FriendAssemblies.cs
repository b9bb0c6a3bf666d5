using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The assemblies a file's InternalsVisibleTo attributes name. An argument that is not a plain
	/// string is kept as an expression until it can be resolved to a name.
	/// </summary>
	public partial class FriendAssemblies {
		readonly List<string> _Names = new List<string>();
		readonly ArrayList _UnresolvedExpressions = new ArrayList();

		/// <summary>
		/// A name already held is not added again.
		/// </summary>
		public void Add(string assemblyName) {
			if (string.IsNullOrEmpty(assemblyName) || _Names.Contains(assemblyName))
				return;
			_Names.Add(assemblyName);
		}
		public void AddUnresolved(IExpression expression) {
			if (expression != null)
				_UnresolvedExpressions.Add(expression);
		}

		public string[] FriendAssembliesNames { get { return _Names.ToArray(); } }
		public ArrayList UnresolvedExpressions { get { return _UnresolvedExpressions; } }
	}
}
