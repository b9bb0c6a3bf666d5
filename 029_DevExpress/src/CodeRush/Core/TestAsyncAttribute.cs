/*
 * Marker attribute; TestInfo reports IsAsync when a method carries exactly one.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class TestAsyncAttribute : Attribute {
		public TestAsyncAttribute() {
		}
	}
}
