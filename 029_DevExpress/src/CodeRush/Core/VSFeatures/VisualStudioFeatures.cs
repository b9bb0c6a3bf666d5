namespace DevExpress.CodeRush.Core.VSFeatures
{
    /// <summary>
    /// One code generation feature of the IDE, reached through the IDE command of its name: available where
    /// the IDE has that command and enables it at the caret; Execute runs it.
    /// </summary>
    public class VisualStudioFeature
    {
        readonly string _CommandName;

        public VisualStudioFeature(string commandName)
        {
            _CommandName = commandName;
        }

        public string CommandName { get { return _CommandName; } }

        public bool IsAvailable()
        {
            EnvDTE.Command command = CodeRush.Command.Get(_CommandName);
            return command != null && command.IsAvailable;
        }
        public bool Execute()
        {
            return CodeRush.Command.Execute(_CommandName);
        }
    }

    /// <summary>The IDE's "Generate" features (generate from usage), each the command of the editor's Generate menu.</summary>
    public class VisualStudioFeatures
    {
        const string STR_GenerateMenu = "EditorContextMenus.CodeWindow.Generate.";

        readonly VisualStudioFeature _GenerateNewType = new VisualStudioFeature(STR_GenerateMenu + "GenerateNewType");
        readonly VisualStudioFeature _GenerateConstructor = new VisualStudioFeature(STR_GenerateMenu + "GenerateConstructor");
        readonly VisualStudioFeature _GenerateEnumMember = new VisualStudioFeature(STR_GenerateMenu + "GenerateEnumMember");
        readonly VisualStudioFeature _GenerateField = new VisualStudioFeature(STR_GenerateMenu + "GenerateField");
        readonly VisualStudioFeature _GenerateMethod = new VisualStudioFeature(STR_GenerateMenu + "GenerateMethodStub");
        readonly VisualStudioFeature _GenerateProperty = new VisualStudioFeature(STR_GenerateMenu + "GenerateProperty");

        public VisualStudioFeature GenerateNewType { get { return _GenerateNewType; } }
        public VisualStudioFeature GenerateConstructor { get { return _GenerateConstructor; } }
        public VisualStudioFeature GenerateEnumMember { get { return _GenerateEnumMember; } }
        public VisualStudioFeature GenerateField { get { return _GenerateField; } }
        public VisualStudioFeature GenerateMethod { get { return _GenerateMethod; } }
        public VisualStudioFeature GenerateProperty { get { return _GenerateProperty; } }
    }
}
