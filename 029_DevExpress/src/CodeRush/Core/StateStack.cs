/*
 * A stack of state providers that tells each one when it loses or regains the top place: a push
 * suspends the previous top, and a pop resumes the state left on top.
 */
namespace DevExpress.CodeRush.Core {
    using System.Collections;
    public class StateStack : Stack {
        public StateStack() { }
        public new StateProviderBase Pop() {
            StateProviderBase result = (StateProviderBase)base.Pop();
            if (ActiveState != null)
                ActiveState.Resume();
            return result;	
        }

        /// <summary>
        /// For a state below the top, states are deactivated from the top down and then the target
        /// itself; the loop depends on Deactivate taking each state off this stack. A state not in
        /// the stack is ignored.
        /// </summary>
        public void Pop(StateProviderBase state) {
            if (state == null || ActiveState == null) return;
            if (ActiveState == state) {
                Pop();
                return;
            }
            if (InStack(state)){
                while (ActiveState != null && ActiveState != state)
                    ActiveState.Deactivate(); 
                if (ActiveState != null) ActiveState.Deactivate();
            }
        }

        public new void Push(StateProviderBase state) {
            StateProviderBase current = ActiveState;
            base.Push (state);
            if (current != null) 
                current.Suspend();
        }
        public new StateProviderBase Peek() {
            return (StateProviderBase)base.Peek();
        }
        public StateProviderBase ActiveState {
            get { return Count == 0 ? null : Peek(); }
        }
        public bool InStack(StateProviderBase state) {
            // A null state is never reported as present.
            return state != null && Contains(state);
        }
        public bool InStack(string stateName) {
            IEnumerator stateEnumerator = GetEnumerator();
            while (stateEnumerator.MoveNext()) {
                StateProviderBase state = stateEnumerator.Current as StateProviderBase;
                if (state != null && state.StateName == stateName)
                    return true;
            }
            return false;
        }
    }
}
