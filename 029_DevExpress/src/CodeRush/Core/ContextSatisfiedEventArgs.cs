/*
 * Passes a context's parameters to its handler and collects whether the context is satisfied. Each
 * SetValues or ClearValues call resets Satisfied to false.
 */
namespace DevExpress.CodeRush.Core {
	public class ContextSatisfiedEventArgs {
		private ParameterCollection parameters;
		private bool satisfied;
		public ContextSatisfiedEventArgs() {
			ClearValues();
		}
		public ContextSatisfiedEventArgs(string parameters) {
			SetValues(parameters);
		}
		public ContextSatisfiedEventArgs(ParameterCollection parameters) {
			SetValues(parameters);
		}
		internal void SetValues(string parameters) {
			// Creates the collection only when needed. Parameters stays null after the
			// parameterless constructor until this overload runs, and later calls reuse the same
			// collection.
			if(this.parameters == null) {
				this.parameters = new ParameterCollection();
			}
			this.parameters.AssignValues(parameters); 
			satisfied = false;
		}
		internal void SetValues(ParameterCollection parameters) {
			this.parameters = parameters;
			satisfied = false;
		}
		internal void ClearValues() {
			if(parameters != null) {
				parameters.Clear();
			}
			satisfied = false;
		}
		/// <summary>
		/// When the required parameter doesn't exist, return an empty string.
		/// </summary>
		public string GetRequiredParameter(string context, string name) {
			Parameter param = Parameters[name];
			// A null value is logged as an error naming the context and the parameter. A present
			// value goes through CodeRush.Strings.Expand before it is returned.
			string result = param.ValueAsStr;
			if(result == null) {
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Context.Log>.SendError("{0} context requires a {1} parameter.", new object[] { context, name });
				return string.Empty;
			}
			return CodeRush.Strings.Expand(result);
		}
		public ParameterCollection Parameters {
			get { return parameters; }
		}
		public bool Satisfied {
			get { return satisfied; }
			set {
				if(satisfied == value) return;
				satisfied = value;
			}
		}
	}
}
