/*
 * Holds a type's qualified name and whether it was declared inside a method, the two values
 * TypeInformationStorage files it by. Names are interned through GlobalStringStorage, and a null
 * or empty name leaves FullName empty.
 */
namespace TelraTro {
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;

	public class TypeInformation {
		private string _FullName;
		private bool _DeclaredInsideMethod;
		public TypeInformation()
		{
			_FullName = string.Empty;
			_DeclaredInsideMethod = false;
		}
		public TypeInformation(string name) : this()
		{
			if ((name != null) && (name.Length > 0)) {
				_FullName = GlobalStringStorage.Intern(name);
			}
		}
		public TypeInformation(string name, LanguageElement context) : this(name)
		{
			// Prepends the scope prefix from GetContextName, which also sets
			// _DeclaredInsideMethod. For example, T in class C of namespace N becomes N::C::T.
			_FullName = ContextUtils.GetContextName(context, ref _DeclaredInsideMethod) + _FullName;
		}
		public string FullName {
			get { return _FullName; }
			set
			{
				if (value != null) {
					_FullName = GlobalStringStorage.Intern(value);
				}
			}
		}
		public bool DeclaredInsideMethod {
			get { return _DeclaredInsideMethod; }
			set { _DeclaredInsideMethod = value; }
		}
	}
}
