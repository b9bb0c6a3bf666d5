using System;
using System.Reflection;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	public partial class CRPriorityAttribute {
		/// <summary>The priority a type carries (0 without the attribute, never below 0).</summary>
		public static uint GetPriority(Type type) {
			var attribute = type?.GetCustomAttribute<CRPriorityAttribute>(false);
			return attribute == null || attribute.Priority < 0 ? 0u : (uint)attribute.Priority;
		}
	}
}
