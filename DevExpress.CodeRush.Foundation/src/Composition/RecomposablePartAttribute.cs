using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>Exports a part as an <see cref="IRecomposablePart"/>, whose imports the package satisfies again.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class RecomposablePartAttribute : ExportAttribute {
		public RecomposablePartAttribute() : base(typeof(IRecomposablePart)) {
		}
	}
}
