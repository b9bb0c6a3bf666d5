/*
 * Three display modes, numbered zero to two in declaration order.
 */
namespace CybeNia {
    public enum DialogMode {
        Hint,
        SmartHint,
        ToolWindow
    }
}
