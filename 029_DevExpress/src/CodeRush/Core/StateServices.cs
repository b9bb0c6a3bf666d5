/*
 * Host service that keeps a stack of states. ActivateState pushes a provider onto a lazily created
 * StateStack unless it is already the active state. DeactivateState pops it, and ActiveState is
 * read from the stack. Providers lists the extensions registered under the "StateServices"
 * category. Finalizing drops the stack, so the next access starts with an empty one.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public class StateServices : Service {
		public const string ExtensionCategory = "StateServices";


		StateStack _StateStack;

		public StateServices() {
		}
		protected internal override void InitializeService(InitializeCause cause) {}
		protected internal override void FinalizeService(FinalizeCause cause) {
			_StateStack = null;
		}
		protected internal override string Name {
			get { return "States"; }
		}
		public void ActivateState(StateProviderBase state) {
			// Re-activating the current state does not push a second copy.
			if (ActiveState != state)
				StateStack.Push(state);
		}
		public void DeactivateState(StateProviderBase state) {
			StateStack.Pop(state);
		}
		public bool IsActive(StateProviderBase state) {
			return state == ActiveState;
		}
		public bool InStack(StateProviderBase state) {
			return StateStack != null && StateStack.InStack(state);
		}
		public bool InStack(string stateName) {
			return StateStack != null && StateStack.InStack(stateName);
		}

		#region Public Properties
		public StateProviderBase[] Providers {
			get {
				PlugInExtension[] extensions = CodeRush.PlugInExtensions[ExtensionCategory];
				StateProviderBase[] result = new StateProviderBase[extensions.Length];
				// Every extension in this category must be a StateProviderBase, or the array copy
				// throws.
				extensions.CopyTo(result, 0);
				return result;
			}
		}
		public StateStack StateStack { 
			get { 
				if (_StateStack == null)
					_StateStack = new StateStack();
				return _StateStack; 
			}
		}
		public StateProviderBase ActiveState {
			get { return StateStack.ActiveState; }
		}
		#endregion
	}
}
