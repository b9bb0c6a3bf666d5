using System;
using System.Linq;
using System.Reflection;

namespace DevExpress.CodeAnalysis {
	/// <summary>Types of the IDE's Roslyn editor assemblies that are not public, found among the loaded assemblies.</summary>
	public static class RoslynServiceUtils {
		const string EditorFeaturesAssemblyName = "Microsoft.CodeAnalysis.EditorFeatures";
		const string ITextViewExtensionsTypeName = "Microsoft.CodeAnalysis.Editor.Shared.Extensions.ITextViewExtensions";
		const string CompletionControllerTypeName = "Microsoft.CodeAnalysis.Editor.Implementation.IntelliSense.Completion.Controller";
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

		/// <summary>The editor features' extensions of text views (per-subject-buffer properties); throws when the IDE has not loaded them.</summary>
		public static Type GetITextViewExtensionsType() {
			var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == EditorFeaturesAssemblyName);
			if(assembly == null)
				throw new InvalidOperationException(EditorFeaturesAssemblyName + " is not loaded.");
			return assembly.GetType(ITextViewExtensionsTypeName, true);
		}
		/// <summary>The editor features' completion controller, kept per subject buffer of a view while Roslyn computes or shows a list.</summary>
		public static Type GetCompletionControllerType() {
			return GetITextViewExtensionsType().Assembly.GetType(CompletionControllerTypeName, true);
		}
		/// <summary>The key under which the controller keeps itself among the view's per-subject-buffer properties (its static key field).</summary>
		public static object GetCompletionControllerKey() {
			var field = GetCompletionControllerType().GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(f => f.Name.IndexOf("PropertyKey", StringComparison.OrdinalIgnoreCase) >= 0);
			return field == null ? GetCompletionControllerType() : field.GetValue(null);
		}
		/// <summary>True while the controller holds a session (a list being computed or shown).</summary>
		public static bool HasActiveCompletionSession(object controller) {
			var property = controller.GetType().GetProperty("IsSessionActive", AnyInstance);
			if(property != null)
				return (bool)property.GetValue(controller);
			var field = controller.GetType().GetField("sessionOpt", AnyInstance);
			return field != null && field.GetValue(controller) != null;
		}
		/// <summary>Dismisses the controller's session, computed or shown.</summary>
		public static void StopActiveCompletionSession(object controller) {
			var method = controller.GetType().GetMethod("DismissSessionIfActive", AnyInstance, null, Type.EmptyTypes, null);
			if(method != null)
				method.Invoke(controller, null);
		}
	}
}
