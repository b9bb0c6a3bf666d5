/*
 * Carries parameters to a string provider and receives the result in Value, which each SetValues
 * resets to null.
 */
namespace DevExpress.CodeRush.Core
{
	public class GetStringEventArgs
	{
		private ParameterCollection parameters;
		private string value;

		public GetStringEventArgs()
		{
			ClearValues();
		}
		public GetStringEventArgs(string parameters)
		{
			SetValues(parameters);
		}
		public GetStringEventArgs(ParameterCollection parameters)
		{
			SetValues(parameters);
		}
		internal void SetValues(string parameters)
		{
			// Reuses the existing collection when there is one, filling it through AssignValues.
			if(this.parameters==null)
				this.parameters = new ParameterCollection();
			this.parameters.AssignValues(parameters);
			value = null;
		}
		internal void SetValues(ParameterCollection parameters)
		{
			// Stores the caller's collection itself, so a later ClearValues empties that same
			// collection.
			this.parameters = parameters;
			value = null;
		}
		internal void ClearValues()
		{
			if(parameters!=null)
				parameters.Clear();
			value = null;
		}
		public ParameterCollection Parameters { get { return parameters; } }
		public string Value { get { return value; } set { this.value = value; } }
	}
}
