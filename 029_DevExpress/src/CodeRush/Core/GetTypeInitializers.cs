using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetTypeInitializersEventHandler(GetTypeInitializersEventArgs ea);

	/// <summary>
	/// Asks a TypeInitializersProvider for the initializer expressions of a type in a language: the
	/// handler adds them to TypeInitializers, and initializers of the type's descendants through
	/// AddDescendantInitializer.
	/// </summary>
	public class GetTypeInitializersEventArgs : System.EventArgs {
		private readonly TypeReferenceExpression _Type;
		private readonly string _LanguageID;
		private readonly List<string> _TypeInitializers = new List<string>();
		private List<string> _DescendantInitializers;

		public GetTypeInitializersEventArgs(TypeReferenceExpression type, string languageID) {
			_Type = type;
			_LanguageID = languageID;
		}

		public void AddDescendantInitializer(string initializer) {
			if (string.IsNullOrEmpty(initializer))
				return;
			if (_DescendantInitializers == null)
				_DescendantInitializers = new List<string>();
			_DescendantInitializers.Add(initializer);
		}

		public TypeReferenceExpression Type { get { return _Type; } }
		public string LanguageID { get { return _LanguageID; } }
		public List<string> TypeInitializers { get { return _TypeInitializers; } }
		/// <summary>
		/// Null until a descendant initializer is added.
		/// </summary>
		public List<string> DescendantInitializers { get { return _DescendantInitializers; } }
	}
}
#pragma warning restore 1591
