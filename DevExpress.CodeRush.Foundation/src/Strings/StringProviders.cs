using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Parameters;

namespace DevExpress.CodeRush.Foundation.Strings {
	/// <summary>A named string that templates insert (GetUserInfo, GetColor, ...), for a language or all.</summary>
	public interface IStringProvider {
		string Name { get; }
		string Language { get; }
		ParameterCollection GetParameters();
		string GetString(IProviderContext context);
		string GetString(IProviderContext context, ParameterCollection parameters);
		string GetString(IProviderContext context, string parameters);
	}

	/// <summary>Exports a string provider to the engine's composition.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ExportStringProviderAttribute : ExportAttribute {
		public ExportStringProviderAttribute() : base(typeof(IStringProvider)) {
		}
	}

	/// <summary>
	/// Base of a string provider: it declares its parameters and makes its string from their
	/// values; given as text, the values are assigned to the declared parameters in order.
	/// </summary>
	public abstract class DefaultStringProvider : IStringProvider {
		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract string Language { get; }

		public virtual ParameterCollection GetParameters() {
			return new ParameterCollection();
		}

		public abstract string GetString(IProviderContext context, ParameterCollection parameters);

		public string GetString(IProviderContext context) {
			return GetString(context, GetParameters());
		}

		public string GetString(IProviderContext context, string parameters) {
			ParameterCollection collection = GetParameters();
			collection.AssignValues(parameters, String.Empty);
			return GetString(context, collection);
		}
	}
}
