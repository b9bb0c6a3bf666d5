using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Intellisense;

namespace DevExpress.CodeRush.Intellisense {
	/// <summary>Hands the keyboard commands of the editor's command listeners on to the completion lists that subscribe to them.</summary>
	[Export(typeof(IExecuteCommandHandler))]
	public class ExecuteCommandHandler : IExecuteCommandHandler {
		public event EventHandler<KeyboardCommandEventArgs> ExecuteCommand;

		public void OnExecuteCommand(object sender, KeyboardCommandEventArgs args) {
			ExecuteCommand?.Invoke(sender, args);
		}
	}
}
