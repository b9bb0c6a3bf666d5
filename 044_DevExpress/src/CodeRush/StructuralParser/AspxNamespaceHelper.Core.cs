/*
 * Resolves, for an element in an ASPX file, the namespaces and the source file that its tag prefix
 * is registered to. Both public entry points follow the same chain: take the element's first file
 * and check that it is ASPX, then split the element name into prefix and tag name with the XAML
 * qualifier helpers, then ask the project's ProjectSourceModelCache. Any missing link in that
 * chain ends the lookup with null or an empty sequence rather than an exception.
 */
using DevExpress.CodeRush.Common.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    static internal class AspxNamespaceHelper
    {
        /// <summary>
        /// Returns the element's first file only when it is an ASPX file whose language element is
        /// a SourceFile; otherwise null.
        /// </summary>
        static SourceFile GetAspxFile(IElement element)
        {
            if (element == null)
                return null;

            ISourceFile sourceFile = element.FirstFile;
            if (!SourceModelUtils.IsAspxFile(sourceFile))
                return null;

            return sourceFile.ToLanguageElement() as SourceFile;
        }

        /// <summary>
        /// Copies the cache's answer into a fresh list so callers always get a non-null sequence,
        /// empty when the file, prefix, project or cache is missing or the cache returns null.
        /// </summary>
        static IEnumerable<NamespaceInfo> GetAspxNamespaces(SourceFile file, string tagPrefix)
        {
            List<NamespaceInfo> result = new List<NamespaceInfo>();
            if (file == null || string.IsNullOrEmpty(tagPrefix))
                return result;

            if (file.Project == null)
                return result;

            // Lookups work only when the project's source model is a ProjectSourceModelCache; any
            // other model gives no result.
            ProjectSourceModelCache cache = file.Project.SourceModel as ProjectSourceModelCache;
            if (cache == null)
                return result;

            IEnumerable<NamespaceInfo> namespaces = cache.GetAspxNamespaces(file, tagPrefix);
            if (namespaces != null)
                result.AddRange(namespaces);

            return result;
        }

        static SourceFile GetTagPrefixSrcFile(SourceFile file, string tagPrefix, string tagName)
        {
            if (file == null || string.IsNullOrEmpty(tagPrefix) || string.IsNullOrEmpty(tagName))
                return null;

            if (file.Project == null)
                return null;

            ProjectSourceModelCache cache = file.Project.SourceModel as ProjectSourceModelCache;
            if (cache == null)
                return null;

            return cache.GetTagPrefixSrcFile(file, tagPrefix, tagName);
        }

        /// <summary>
        /// Because this is an iterator, the file check and prefix split run on first enumeration,
        /// not when the method is called.
        /// </summary>
        public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element)
        {
            SourceFile file = GetAspxFile(element);
            if (file == null)
                yield break;

            // An element name without a prefix yields an empty sequence.
            string tagPrefix = SourceModelUtils.GetXamlQualifierFromName(element.Name);
            if (string.IsNullOrEmpty(tagPrefix))
                yield break;

            foreach (NamespaceInfo namespaceInfo in GetAspxNamespaces(file, tagPrefix))
                yield return namespaceInfo;
        }

        /// <summary>
        /// Needs both a prefix and a tag name from the element name before the cache is asked which
        /// source file backs that tag.
        /// </summary>
        public static SourceFile GetTagPrefixSrcFile(IElement element)
        {
            SourceFile file = GetAspxFile(element);
            if (file == null)
                return null;

            string tagPrefix = SourceModelUtils.GetXamlQualifierFromName(element.Name);
            if (string.IsNullOrEmpty(tagPrefix))
                return null;

            string tagName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
            if (string.IsNullOrEmpty(tagPrefix))
                return null;

            return GetTagPrefixSrcFile(file, tagPrefix, tagName);
        }
    }
}
