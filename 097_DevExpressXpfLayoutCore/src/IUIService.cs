/*
 * Base disposable UI service contract that takes mouse and key events for a view and returns a
 * bool from each. The mouse arguments are qualified as Platform.MouseEventArgs because
 * System.Windows.Input, which is also imported, declares its own MouseEventArgs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Layout.Core.Platform;

namespace DevExpress.Xpf.Layout.Core {
	public interface IUIService : IDisposable {
		bool ProcessMouse(IView view, MouseEventType eventType, Platform.MouseEventArgs ea);
		bool ProcessKey(IView view, KeyEventType eventype, Key key);
	}
}
