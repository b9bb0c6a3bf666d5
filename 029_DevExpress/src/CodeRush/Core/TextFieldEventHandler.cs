/*
 * Handler for events carrying TextFieldEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void TextFieldEventHandler(TextFieldEventArgs ea);
}
