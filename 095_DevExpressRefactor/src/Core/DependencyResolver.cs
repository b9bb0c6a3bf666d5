using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Calculates the variables that are read, written and declared in a statement and its descendents
	/// </summary>
    public sealed class DependencyResolver : DevExpress.CodeRush.StructuralParser.CodeAnalysis.DependencyResolver {
		/// <summary>
		/// Initialize a new instance of the DependencyResolver class
		/// </summary>
        public DependencyResolver ()
            : base() {
        }
    }
}
