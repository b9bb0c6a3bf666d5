using System;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>The place of a refactoring among the light bulb's suggestions: the higher, the earlier.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public partial class CRPriorityAttribute : Attribute {
		public CRPriorityAttribute(int priority) {
			Priority = priority;
		}
		public int Priority { get; }
	}
}
