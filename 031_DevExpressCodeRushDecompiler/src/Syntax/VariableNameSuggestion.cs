/*
 * Pairs a proposed variable name with its suggestion type; ToString shows them as "Type: Name".
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    class VariableNameSuggestion {
        public VariableNameSuggestion(string name, VariableSuggestionType type) {
            Name = name;
            Type = type;
        }
        public string Name { get; private set; }
        public VariableSuggestionType Type { get; private set; }
        public override string ToString() {
            return string.Format("{0}: {1}", Type, Name);
        }
    }
}
