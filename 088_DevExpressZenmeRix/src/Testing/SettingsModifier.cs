using EnvDTE;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Testing {
    /// <summary>
    /// Changes a language's editor settings for a test and writes the values it found back on Restore.
    /// </summary>
    public class SettingsModifier {
        private readonly TextEditorLanguageSettings _Settings;
        private readonly vsIndentStyle _IndentStyle;
        private readonly short _TabSize;
        private readonly short _IndentSize;
        private readonly bool _InsertTabs;
        public SettingsModifier(TextEditorLanguageSettings settings) {
            _Settings = settings;
            _IndentStyle = settings.IndentStyle;
            _TabSize = settings.TabSize;
            _IndentSize = settings.IndentSize;
            _InsertTabs = settings.InsertTabs;
        }
        public vsIndentStyle IndentStyle { get { return _Settings.IndentStyle; } set { _Settings.IndentStyle = value; } }
        public short TabSize { get { return _Settings.TabSize; } set { _Settings.TabSize = value; } }
        public short IndentSize { get { return _Settings.IndentSize; } set { _Settings.IndentSize = value; } }
        public bool InsertTabs { get { return _Settings.InsertTabs; } set { _Settings.InsertTabs = value; } }
        public void Restore() {
            _Settings.IndentStyle = _IndentStyle;
            _Settings.TabSize = _TabSize;
            _Settings.IndentSize = _IndentSize;
            _Settings.InsertTabs = _InsertTabs;
        }
    }
}
