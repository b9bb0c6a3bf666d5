/*
 * Extension methods that produce short or fully qualified type names by passing the project's
 * language to the parser's language service.
 */
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;

namespace Refactor_Consolidation {
    public static class SourceFileExt
    {
        static ILanguageService GetLanguageService() {
            if (!ParserServices.HasLanguageService) return null;
            return ParserServices.LanguageService;
        }

        public static string GetShortTypeName(this IProjectElement project, string typeName) {
            string language = string.Empty;
            // A null project passes an empty language name to the service.
            if (project != null)
                 language = project.Language;
            ILanguageService svc = GetLanguageService();
            // Without a language service, the type name is returned as given.
            if (svc == null) return typeName;
            return svc.GetShortTypeName(language, typeName);
        }

        public static string GetTypeFullName(this IProjectElement project, string namespaceName, string typeName) {
            string language = string.Empty;
            if (project != null)
                language = project.Language;

            ILanguageService svc = GetLanguageService();
            // Without a service, the bare type name comes back and the namespace is not added.
            if (svc == null)
                return typeName;
            return svc.GetTypeFullName(language, namespaceName, typeName);
        }
    }
}
