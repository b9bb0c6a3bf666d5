/*
 * Marker attribute; TestInfo.IsSetUpMethod recognizes methods carrying exactly one.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method)]
	public class SetUpAttribute : Attribute {
		public SetUpAttribute() {
		}
	}
}
