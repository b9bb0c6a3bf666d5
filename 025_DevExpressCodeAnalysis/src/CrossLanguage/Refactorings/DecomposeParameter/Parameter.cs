/*
 * Describes one replacement parameter: its name, its type, and the member expression it replaces.
 */
namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    class Parameter {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public Microsoft.CodeAnalysis.ITypeSymbol Type { get; set; }
        public Expression Expression { get; set; }
    }
}
