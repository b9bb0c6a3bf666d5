/*
 * The handler type of IToolWindowPlugIn.ProcessArgs, passing the tool window's ToolWindowArgs.
 */
namespace DevExpress.CodeRush.Core{
	public delegate void ProcessArgsHandler(ToolWindowArgs args);
}
