using EnvDTE80;
using EnvDTE;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Unknown comes first, so a default value names no window kind. Add new kinds at the end.
	/// </summary>
	public enum WindowType {
    Unknown,
    Autos,
    Browser,
    CallStack,
    CodeWindow,
    ColorPalette,
    Designer,
    Document,
    DocumentOutline,
    Find,
    FindReplace,
    Immediate,
    LinkedWindowFrame,
    Locals,
    MainWindow,
    Output,
    Preview,
    Properties,
    RunningDocuments,
    SolutionExplorer,
    TaskList,
    Threads,
    Toolbox,
    ToolWindow,
    Watch,
    ModalDialog,
    // The names the contexts plug-in (106) asks for: three kinds of their own, and the others' aliases.
    Other,
    Command,
    Errors,
    Solutions = SolutionExplorer,
    Modal = ModalDialog,
    ThreadView = Threads
  }
}
