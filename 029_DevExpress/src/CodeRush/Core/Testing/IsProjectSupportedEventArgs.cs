/*
 * Asks handlers whether a project is supported, letting them inspect its assembly references by
 * name and set Supported, which starts as false.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	public class IsProjectSupportedEventArgs : UnitTestEventArgs {
		NodeList _AssemblyReferences;
		bool _Supported = false;
		IProjectElement _Project = null;

		/// <summary>
		/// References are captured only when the project is a concrete ProjectElement; for any
		/// other implementation, lookups find nothing.
		/// </summary>
		public IsProjectSupportedEventArgs(IProjectElement project) {
			this._Project = project;
			ProjectElement realProject = _Project as ProjectElement;
			if(realProject != null) {
				NodeList assemblyReferences = realProject.AssemblyReferences;
				this._AssemblyReferences = realProject.AssemblyReferences;
			}
		}

		/// <summary>
		/// Compares names without regard to case and returns the first reference that matches;
		/// entries that are not AssemblyReference are skipped.
		/// </summary>
		public AssemblyReference GetAssemblyReference(string assemblyName) {
			if(_AssemblyReferences == null) return null;
			foreach(object element in _AssemblyReferences) {
				AssemblyReference reference = element as AssemblyReference;
				if(reference != null) {
					if(string.Compare(reference.Name, assemblyName, true) == 0)
						return reference;
				}
			}
			return null;
		}
		public bool ReferencesAssembly(string assemblyName) {
			return (GetAssemblyReference(assemblyName) != null);
		}
		public IProjectElement Project {
			get { return _Project; }
		}
		public bool Supported {
			get { return _Supported; }
			set { _Supported = value; }
		}
	}
}
