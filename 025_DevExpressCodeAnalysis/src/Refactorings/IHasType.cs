using System;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>A wrapper of an action (a code action over a refactoring) that names the type it wraps.</summary>
	public interface IHasType {
		Type Type { get; }
	}
}
