/*
 * Holds one mutable object payload that ProcessArgs hands to a tool window plug-in.
 */
namespace DevExpress.CodeRush.Core {
	public class ToolWindowArgs {
		private object _Data;
		public ToolWindowArgs(object data) {
			_Data = data;
		}
		public object Data {
			get { return _Data; }
			set { _Data = value; }
		}
	}
}
