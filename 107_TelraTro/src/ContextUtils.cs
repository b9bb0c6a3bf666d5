/*
 * Walks from a parse-tree element up through its parents, stopping before the AppModel element,
 * and records the names of enclosing classes and namespaces, innermost first. Some variants stop
 * at the first enclosing method and report it through a ref flag or name. GetContextName joins the
 * walk into a prefix string, and the other methods fill a StringCollection for
 * TypeInformationStorage lookups.
 */
namespace TelraTro {
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;
	using System.Collections.Specialized;

	public class ContextUtils {
		/// <summary>
		/// On reaching a method it adds "M()", sets insideMethod and stops. insideMethod is reset
		/// even when the inputs are null.
		/// </summary>
		public static void FillStringCollectionForContext(LanguageElement context, StringCollection collection, ref bool insideMethod) {
			insideMethod = false;
			if (context == null || collection == null)
				return;
			for (LanguageElement current = context; current != null &&
				current.ElementType != LanguageElementType.AppModel; current = current.Parent) {
				if (current is Method) {
					collection.Add(current.Name + "()");
					insideMethod = true;
					return;
				}
				if (current is Class || current is Namespace) {
					if (current.Name != null && current.Name.Length != 0)
						collection.Add(current.Name);
				}
			}
		}

		/// <summary>
		/// Builds the prefix by inserting at the front, so the scopes end up outermost first. The
		/// chain class Inner, method M, class C gives "M()::Inner::". Class C in namespace N, with
		/// no method, gives "N::C::". A null context returns empty and leaves insideMethod
		/// untouched.
		/// </summary>
		public static string GetContextName(LanguageElement context, ref bool insideMethod) {
			if (context == null)
				return string.Empty;
			System.Text.StringBuilder name = new System.Text.StringBuilder();
			insideMethod = false;
			for (LanguageElement current = context; current != null &&
				current.ElementType != LanguageElementType.AppModel; current = current.Parent) {
				if (current is Method) {
					name.Insert(0, "()::");
					name.Insert(0, current.Name);
					insideMethod = true;
					return name.ToString();
				}
				if (current is Class || current is Namespace) {
					if (current.Name != null && current.Name.Length != 0) {
						name.Insert(0, "::");
						name.Insert(0, current.Name);
					}
				}
			}
			return name.ToString();
		}

		public static void FillStringCollectionForGlobalContext(LanguageElement context, StringCollection collection) {
			if (context == null || collection == null)
				return;
			for (LanguageElement current = context; current != null &&
				current.ElementType != LanguageElementType.AppModel; current = current.Parent) {
				if (current is Class || current is Namespace) {
					if (current.Name != null && current.Name.Length != 0)
						collection.Add(current.Name);
				}
			}
		}

		/// <summary>
		/// A method passed in as the context sets parentMethodName and is skipped. The walk can
		/// then reach an enclosing method, which is added as "M()::" before the walk stops.
		/// </summary>
		public static void FillStringCollectionForLocalContext(LanguageElement context, StringCollection collection, ref string parentMethodName) {
			if (context == null || collection == null)
				return;
			LanguageElement node = context;
			if (node is Method)
			{
				parentMethodName = node.Name;
				node = node.Parent;
			}
			for (; node != null && 
				node.ElementType != LanguageElementType.AppModel; node = node.Parent) {
				if (node is Method)
				{
					collection.Add(node.Name + "()::");
					return;
				}
				else if (node is Class || node is Namespace)
					if (node.Name != null && node.Name.Length != 0)
						collection.Add(node.Name);
			}
		}
	}
}
