/*
 * Declares an internal contract that supplies the maximum width for call hints.
 */
using System.Windows;
using System.Windows.Threading;
namespace DevExpress.IntelliRush.Core {
	interface ICallHintMaxWidthProvider {
		double CallHintMaxWidth { get; }
	}
}
