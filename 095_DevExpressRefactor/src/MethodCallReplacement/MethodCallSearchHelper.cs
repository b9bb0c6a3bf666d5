/*
 * Finds the call sites of a given method and wraps them in replacer objects that refactorings use.
 * Each public factory method calls GetMethodCallCollectionForSolution. That method builds a fresh
 * resolver and picks a search scope with GetScope. It then runs an object-creation searcher for
 * constructors, or a method-call searcher for the other member kinds. Exceptions raised during the
 * search are logged and turned into a null result, so callers of the factory methods must expect
 * null.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using System;

namespace DevExpress.Refactor.MethodCallReplacement
{
    public class MethodCallSearchHelper
    {
        /// <summary>
        /// The class has only static members, and the private constructor keeps it from being
        /// instantiated.
        /// </summary>
        private MethodCallSearchHelper()
        {
        }

        /// <summary>
        /// Returns true only for the five listed visibilities. It returns false for a null method
        /// and for any other visibility, such as private.
        /// </summary>
        private static bool NeedMakeTotalSearching(Method method)
        {
            return method != null && (method.Visibility == MemberVisibility.Public ||
                                      method.Visibility == MemberVisibility.Protected ||
                                      method.Visibility == MemberVisibility.ProtectedInternal ||
                                      method.Visibility == MemberVisibility.FriendOrInternal ||
                                      method.Visibility == MemberVisibility.FriendProtectedOrInternal);
        }

        /// <summary>
        /// Picks the widest container that is available for the search. A method with one of the
        /// visible kinds searches the solution, then the project, then its file node. A prototype
        /// or name-qualified method searches the project, then the file node. Any other method
        /// searches only its file node. Returns null when none of these exists. The method must not
        /// be null, because its properties are read before any check.
        /// </summary>
        private static LanguageElement GetScope(Method method)
        {
            SolutionElement solution = method.Solution as SolutionElement;
            ProjectElement project = method.Project as ProjectElement;
            TextDocument doc = method.Document as TextDocument;

            if (NeedMakeTotalSearching(method))
            {
                if (solution != null)
                    return solution;
                if (project != null)
                    return project;
                if (doc != null)
                    return doc.FileNode;
            }
            else
            {
                // Prototypes and name-qualified methods widen the search to the project even when
                // their visibility is not one of the visible kinds.
                if ((method is MethodPrototype) || (method.NameQualifier != null))
                {
                    if (project != null)
                        return project;
                    if (doc != null)
                        return doc.FileNode;
                }
                else
                {
                    if (doc != null)
                        return doc.FileNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetScope, but the scope is limited to the project or the document's file node. The
        /// file node is used whenever the method is not visible or has no project. Method types
        /// missing from the switch, such as Event, leave the result null.
        /// </summary>
        private static MethodCallCollection GetMethodCallCollection(Method method)
        {
            MethodCallCollection result = null;

            if (method == null)
                return result;

            ProjectElement project = method.Project as ProjectElement;
            TextDocument doc = method.Document as TextDocument;

            SourceTreeResolver resolver = GetResolver();

            MethodCallSearcher methodCallSearcher = new MethodCallSearcher(resolver);
            ObjectCreationSearcher objectCreationSearcher = new ObjectCreationSearcher(resolver);

            // Constructors are found through object-creation expressions, so they need the
            // creation searcher rather than the call searcher.
            switch (method.MethodType)
            {
                case MethodTypeEnum.Constructor:
                    {
                        if (NeedMakeTotalSearching(method) && project != null)
                        {
                            result = MethodCallCollection.CreateInstanceFromScope(project, method, objectCreationSearcher);
                        }
                        else
                        {
                            result = MethodCallCollection.CreateInstanceFromScope(doc.FileNode, method, objectCreationSearcher);
                        }
                    }
                    break;
                case MethodTypeEnum.Void:
                case MethodTypeEnum.Function:
                case MethodTypeEnum.Property:
                    {
                        if (NeedMakeTotalSearching(method) && project != null)
                        {
                            result = MethodCallCollection.CreateInstanceFromScope(project, method, methodCallSearcher);
                        }
                        else
                        {
                            result = MethodCallCollection.CreateInstanceFromScope(doc.FileNode, method, methodCallSearcher);
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// The resolver is created before the null checks, and its searchers are created before the
        /// scope is known. A null scope returns null before any search runs. Unlike
        /// GetMethodCallCollection, this switch also handles Event members with the call searcher.
        /// </summary>
        private static MethodCallCollection GetMethodCallCollectionForSolution(Method method)
        {
            MethodCallCollection result = null;

            SourceTreeResolver resolver = GetResolver();

            if (method == null || resolver == null)
                return result;

            MethodCallSearcher methodCallSearcher = new MethodCallSearcher(resolver);
            ObjectCreationSearcher objectCreationSearcher = new ObjectCreationSearcher(resolver);

            LanguageElement scope = GetScope(method);
            if (scope == null)
                return result;

            // Any method type not listed here, for example an operator, leaves the result null,
            // and callers then get no replacer.
            switch (method.MethodType)
            {
                case MethodTypeEnum.Constructor:
                    {
                        result = MethodCallCollection.CreateInstanceFromScope(scope, method, objectCreationSearcher);
                        break;
                    }
                case MethodTypeEnum.Void:
                case MethodTypeEnum.Function:
                case MethodTypeEnum.Property:
                case MethodTypeEnum.Event:
                    {
                        result = MethodCallCollection.CreateInstanceFromScope(scope, method, methodCallSearcher);
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Creates a new resolver on every call, so resolver state is not shared between searches.
        /// It caches elements from referenced assemblies and is bound to the current CodeRush
        /// language.
        /// </summary>
        public static SourceTreeResolver GetResolver()
        {
            SourceTreeResolverOptions resolverOptions = new SourceTreeResolverOptions();
            resolverOptions.CacheElementsFromAssemblies = true;

            return new SourceTreeResolver(resolverOptions, DevExpress.CodeRush.Core.CodeRush.Language);
        }

        /// <summary>
        /// Returns null in three cases: the method is null, no collection could be built, or the
        /// search threw. A thrown exception is logged with its message and is not rethrown.
        /// </summary>
        public static MethodCallReorderingReplacer GetMethodCallReorderingReplacer(Method method)
        {
            MethodCallReorderingReplacer result = null;

            if (method == null)
                return result;

            try
            {
                MethodCallCollection col = GetMethodCallCollectionForSolution(method);

                if (col != null)
                    result = new MethodCallReorderingReplacer(col);
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the stack trace of the failure is lost.
                Log.SendError(String.Format("MethodCallSearchHelper: Exception occured during method calls serching : {0}", ex.Message));
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as GetMethodCallReorderingReplacer but wraps the collection in
        /// a MethodCallToPropertyReplacer, with the same null results on failure.
        /// </summary>
        public static MethodCallToPropertyReplacer GetMethodCallToPropertyReplacer(Method method)
        {
            MethodCallToPropertyReplacer result = null;

            if (method == null)
                return result;

            try
            {
                MethodCallCollection col = GetMethodCallCollectionForSolution(method);

                if (col != null)
                    result = new MethodCallToPropertyReplacer(col);
            }
            catch (Exception ex)
            {
                Log.SendError(String.Format("MethodCallSerchHelper: Exception occured during method calls serching : {0}", ex.Message));
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern again, wrapping the found call sites in a
        /// ConvertToParametersReplacer.
        /// </summary>
        public static ConvertToParametersReplacer GetConvertToParametersReplacer(Method method)
        {
            ConvertToParametersReplacer result = null;

            if (method == null)
                return result;

            try
            {
                MethodCallCollection col = GetMethodCallCollectionForSolution(method);

                if (col != null)
                    result = new ConvertToParametersReplacer(col);
            }
            catch (Exception ex)
            {
                Log.SendError(String.Format("MethodCallSerchHelper: Exception occured during method calls serching : {0}", ex.Message));
                result = null;
            }

            return result;
        }
    }
}
