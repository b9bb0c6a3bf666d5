using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Parameters;

namespace DevExpress.CodeRush.Foundation.Contexts {
	/// <summary>
	/// A named condition (a context) that shortcuts and actions can ask for, for a language (empty: all), shown
	/// under its category.
	/// </summary>
	public abstract class DefaultContextProvider {
		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract string Category { get; }
		public abstract string Language { get; }
		public abstract Task<bool> IsSatisfiedAsync(IProviderContext context, ParameterCollection parameters);
	}

	/// <summary>Exports a context provider to the engine's composition.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ExportContextProviderAttribute : ExportAttribute {
		public ExportContextProviderAttribute() : base(typeof(DefaultContextProvider)) {
		}
	}
}
