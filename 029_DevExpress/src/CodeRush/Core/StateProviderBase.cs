/*
 * Abstract contract for state providers, covering activation, suspension, an active flag and an
 * associated context provider, all named through ProviderName.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core.Design;

namespace DevExpress.CodeRush.Core {
	public abstract class StateProviderBase : ProviderBase
	{
		[Category("Design"), Description("The name of the state")]
		public string StateName {
			get { return ProviderName; }
			// Assignments outside design mode are silently ignored, so a state's name is fixed at
			// runtime.
			set { if (DesignMode) ProviderName = value; }
		}

		protected abstract void RegisterState();

		public abstract void Activate();
		public abstract void Deactivate();
		public abstract void Suspend();
		public abstract void Resume();
		[Browsable(false)]
		public abstract bool IsActive { get; }

		public abstract ContextProviderBase StateContext { get; }
	}
}
