/*
 * Marker attribute; TestInfo.IsTearDownMethod recognizes methods carrying exactly one.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method)]
	public class TearDownAttribute : Attribute {
		public TearDownAttribute() {
		}
	}
}
