/*
 * Maps XAML xmlns URIs to the CLR namespaces they expose, and collects the namespaces a file
 * declares up to a given point. The table is built once by the static constructor and shared by
 * all lookups. GetNameSpacesBeforePoint scans attributes in order, translating mapped URIs through
 * the table and reading clr-namespace values directly. GetNameSpaces and XmlnsContains answer
 * lookups for a single URI.
 */
namespace Refactor_ExtractionsXAML{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using DevExpress.CodeRush.StructuralParser;

    internal static class NamespaceHelper {
        /// <summary>
        /// Keys are compared exactly, including case, so a URI that differs only in case or by a
        /// trailing slash finds no entry.
        /// </summary>
        static Hashtable _MappedNamespaces;
        static NamespaceHelper() {
            _MappedNamespaces = GetMappedNamespaces();
        }
        private static Hashtable GetMappedNamespaces() {
            return new Hashtable() {
                { "http://schemas.microsoft.com/netfx/2007/xaml/presentation", GetNetfxNamespaces()},
                { "http://schemas.microsoft.com/winfx/2006/xaml/presentation", GetNetfxNamespaces()},
                { "http://schemas.microsoft.com/winfx/2006/xaml", GetWinfxNamespaces() },
                { "http://schemas.microsoft.com/winfx/2006/xaml/composite-font", GetFontNamespaces() },
                { "http://schemas.microsoft.com/xps/2005/06", GetXpsNamespaces() },
                { "http://schemas.microsoft.com/xps/2005/06/documentstructure", GetXpsDocNamespaces() }
            };
        }
        /// <summary>
        /// Both presentation URIs call this separately, so each gets its own collection with the
        /// same contents.
        /// </summary>
        private static StringCollection GetNetfxNamespaces() {
            return new StringCollection() {
                "System.Windows",
                "System.Windows.Automation",
                "System.Windows.Controls",
                "System.Windows.Controls.Primitives",
                "System.Windows.Data",
                "System.Windows.Documents",
                "System.Windows.Ink",
                "System.Windows.Input",
                "System.Windows.Media",
                "System.Windows.Media.Animation",
                "System.Windows.Media.Effects",
                "System.Windows.Media.Imaging",
                "System.Windows.Media.Media3D",
                "System.Windows.Media.TextFormatting",
                "System.Windows.Navigation",
                "System.Windows.Shapes"
            };
        }
        private static StringCollection GetWinfxNamespaces() {
            return new StringCollection() {
                "System.Windows.Markup"
            };
        }
        private static StringCollection GetFontNamespaces() {
            return new StringCollection() {
                "System.Windows.Media"
            };
        }
        private static StringCollection GetXpsNamespaces() {
            return new StringCollection() {
                "System.Windows",
                "System.Windows.Automation",
                "System.Windows.Controls.Primitives",
                "System.Windows.Data",
                "System.Windows.Documents",
                "System.Windows.Input",
                "System.Windows.Media",
                "System.Windows.Media.Animation",
                "System.Windows.Media.Effects",
                "System.Windows.Media.Imaging",
                "System.Windows.Media.Media3D",
                "System.Windows.Media.TextFormatting",
                "System.Windows.Navigation",
                "System.Windows.Shapes"
            };
        }
        private static StringCollection GetXpsDocNamespaces() {
            return new StringCollection() {
                "System.Windows.Documents.DocumentStructures"
            };
        }
        private static bool IsContainsClrNamespace(HtmlAttribute attr) {
            return (attr.Value.IndexOf("clr-namespace:") != -1);
        }
        private static bool IsContainsHttp(HtmlAttribute attr) {
            // Tests case-insensitively for http: anywhere in the value, although the table lookup
            // that follows still needs an exact match.
            return attr.Value.ToLower().Contains("http:");

        }
        /// <summary>
        /// Takes the text after the first colon up to the first semicolon, or to the end when no
        /// semicolon follows. Example: clr-namespace:MyApp.Controls;assembly=MyLib gives start 14
        /// and end 28, which yields MyApp.Controls.
        /// </summary>
        private static string GetNamespaceFromLink(string LinkValue) {
            int nameSpaceStart = LinkValue.IndexOf(":") + 1;
            int nameSpaceEnd = LinkValue.IndexOf(";");
            int end = (nameSpaceEnd > nameSpaceStart) ? nameSpaceEnd : LinkValue.Length;
            return LinkValue.Substring(nameSpaceStart, end - nameSpaceStart);
        }
        /// <summary>
        /// Needs a name of at least six characters; the caller only passes names longer than six,
        /// so a bare xmlns never reaches this test.
        /// </summary>
        private static bool IsContainsXmlns(HtmlAttribute attr) {
            return attr.Name.Substring(0, 6).ToLower() == "xmlns:";
        }
        /// <summary>
        /// Yields nothing for a null file or an empty point. The scan stops at the first attribute
        /// that starts on a line after the point's line, which assumes attributes arrive in
        /// document order. Attributes on the point's own line are included whatever their column.
        /// The same namespace can be yielded more than once.
        /// </summary>
        public static IEnumerable<string> GetNameSpacesBeforePoint(ISourceFile ifile, SourcePoint point) {
            if((ifile == null) || (point.IsEmpty))
                yield break;
            ElementEnumerable elements = new ElementEnumerable(ifile.ToLanguageElement() as SourceFile, LanguageElementType.HtmlAttribute, true);
            foreach(LanguageElement element in elements) {
                HtmlAttribute attr = (HtmlAttribute)element;
                SourceRange attrRange = attr.Range;
                if(attrRange.Start.Line > point.Line)
                    yield break;
                // Looks up the default xmlns and any attribute whose value contains http:, so a
                // URI declared under a prefix also contributes its mapped namespaces. Unmapped
                // URIs contribute nothing.
                if((attr.Name.ToLower() == "xmlns") || (IsContainsHttp(attr))) {
                    StringCollection namespaces = _MappedNamespaces[attr.Value] as StringCollection;
                    if(namespaces != null) {
                        foreach(string str in namespaces)
                            yield return str;
                    }
                }
                // A prefixed declaration with a clr-namespace value yields the CLR namespace named
                // in that value. The length check keeps the six-character prefix test in range.
                if(attr.Name.Length > 6) {
                    if(IsContainsXmlns(attr)) {
                        if(IsContainsClrNamespace(attr))
                            yield return GetNamespaceFromLink(attr.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the stored collection itself, or null for an unmapped URI. Changes made through
        /// the returned reference affect every later lookup.
        /// </summary>
        public static StringCollection GetNameSpaces(string xmlNameSpace) {
            return _MappedNamespaces[xmlNameSpace] as StringCollection;
        }
        /// <summary>
        /// A case-sensitive membership test. Null or empty arguments and unmapped URIs give false.
        /// </summary>
        public static bool XmlnsContains(string xmlns, string nameSpace) {
            if(string.IsNullOrEmpty(xmlns) || string.IsNullOrEmpty(nameSpace))
                return false;
            StringCollection namespaces = GetNameSpaces(xmlns);
            if(namespaces == null)
                return false;
            foreach(string str in namespaces) {
                if(str == nameSpace)
                    return true;
            }
            return false;
        }
    }
}
