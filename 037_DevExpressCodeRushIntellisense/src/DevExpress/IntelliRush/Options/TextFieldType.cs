/*
 * Lists the text field kinds an option can choose: None, CodeRush or VisualStudio.
 */
namespace DevExpress.IntelliRush.Options {
    public enum TextFieldType { None, CodeRush, VisualStudio }
}
