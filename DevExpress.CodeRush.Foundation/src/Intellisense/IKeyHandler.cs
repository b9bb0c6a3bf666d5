using System.Windows.Input;

namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>The editor's key presses, passed on to the parts that listen for them.</summary>
	public interface IKeyHandler {
		event KeyEventHandler KeyDown;
		event KeyEventHandler KeyUp;
		void OnKeyDown(object sender, KeyEventArgs e);
		void OnKeyUp(object sender, KeyEventArgs e);
	}
}
