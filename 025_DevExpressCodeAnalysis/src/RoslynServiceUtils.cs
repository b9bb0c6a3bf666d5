using System;
using System.Linq;

namespace DevExpress.CodeAnalysis {
	/// <summary>Types of the IDE's Roslyn editor assemblies that are not public, found among the loaded assemblies.</summary>
	public static class RoslynServiceUtils {
		const string EditorFeaturesAssemblyName = "Microsoft.CodeAnalysis.EditorFeatures";
		const string ITextViewExtensionsTypeName = "Microsoft.CodeAnalysis.Editor.Shared.Extensions.ITextViewExtensions";

		/// <summary>The editor features' extensions of text views (per-subject-buffer properties); throws when the IDE has not loaded them.</summary>
		public static Type GetITextViewExtensionsType() {
			var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == EditorFeaturesAssemblyName);
			if(assembly == null)
				throw new InvalidOperationException(EditorFeaturesAssemblyName + " is not loaded.");
			return assembly.GetType(ITextViewExtensionsTypeName, true);
		}
	}
}
