namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The tab and indent settings of a language.
	/// </summary>
	public interface ITabSettings {
		int IndentationSize { get; }
		/// <summary>
		/// The whitespace that indents to the column, in tabs or spaces as the settings say.
		/// </summary>
		string GetIndentationString(int column);
	}

	/// <summary>
	/// The settings of a source tree resolver.
	/// </summary>
	public interface ISourceTreeResolverOptions {
		bool SearchInAssemblies { get; set; }
		bool CacheElementsFromAssemblies { get; set; }
		bool ResolveAliases { get; set; }
		bool CanCreateLateBindingVariableDeclaration { get; set; }
	}

	/// <summary>
	/// The symbol cache of a project, as the project hands it out.
	/// </summary>
	public partial interface IProjectSourceModelCache {
	}

	/// <summary>
	/// A cache that can give back the element that generated symbols stand for.
	/// </summary>
	public interface ICanRestoreFromGeneratedSymbols {
		IElement RestoreFromGeneratedSymbols(IElement element);
	}
}

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Where generated code puts its braces; read by the code generators.
	/// </summary>
	public interface IBraceSettings {
	}

	/// <summary>
	/// The brace settings the language service loads from the IDE.
	/// </summary>
	public class BraceSettings : IBraceSettings {
		public BraceSettings() {
		}
		/// <summary>
		/// The settings of the IDE of the given version, read through its automation object; a null
		/// object (no IDE) leaves the defaults.
		/// </summary>
		public BraceSettings(System.Enum visualStudioVersion, EnvDTE.DTE applicationObject) {
			VisualStudioVersion = visualStudioVersion;
			ApplicationObject = applicationObject;
		}
		public System.Enum VisualStudioVersion { get; private set; }
		public EnvDTE.DTE ApplicationObject { get; private set; }
	}
}
