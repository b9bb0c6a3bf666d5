using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>The titles of the IDE's own light-bulb actions that do what this action does (the menu may drop them).</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class ConflictedActionsAttribute : Attribute {
		public ConflictedActionsAttribute(params string[] titles) {
			Titles = titles ?? new string[0];
		}
		public string[] Titles { get; }

		public static IEnumerable<string> GetConflictedActionsTitles(Type type) {
			if(type == null)
				return Enumerable.Empty<string>();
			return type.GetCustomAttributes<ConflictedActionsAttribute>(false).SelectMany(a => a.Titles);
		}
	}
}
