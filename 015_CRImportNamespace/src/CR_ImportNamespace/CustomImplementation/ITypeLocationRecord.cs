/*
 * Describes a reference, known by name and path, that stores XML namespace definitions and
 * prefixes. It returns key/value pairs for a given .NET namespace.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace.CustomImplementation {
    public interface ITypeLocationRecord {
        void RegisterXmlnsDef(string xmlns, string dotNetNs);
        void RegisterXmlnsPrefix(string prefix, string xmlns);
        IEnumerable<KeyValuePair<string, string>> GetXmlns(string dotNetNs);
        string ReferenceName { get; }
        string ReferencePath { get; }
    }
}
