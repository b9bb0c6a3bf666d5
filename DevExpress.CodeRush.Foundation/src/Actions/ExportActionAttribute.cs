using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>Exports an action to the engine's composition (as IAction).</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ExportActionAttribute : ExportAttribute {
		public ExportActionAttribute() : base(typeof(IAction)) {
		}
	}
}
