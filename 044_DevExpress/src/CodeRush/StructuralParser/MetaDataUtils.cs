/*
 * String helpers for metadata type names: they strip the ampersand that marks by-ref types and
 * turn plus-sign nested-type separators into dots, with null input giving an empty string.
 */
using DevExpress.ZenmeRix.MetaData;
namespace DevExpress.CodeRush.StructuralParser
{
    public class MetaDataUtils
    {
        public const string ByRefSuffix = "&";
        public const char NameSeparator = '.';
        public const char NestedTypeSeparator = '+';

        public static string RemoveByRefSuffix(string typeName)
        {
            if (typeName == null)
                return string.Empty;
            if (typeName.Length == 0)
                return typeName;
            // Removes every ampersand in the name, so System.Int32& becomes System.Int32.
            return typeName.Replace(ByRefSuffix, string.Empty);
        }

        public static bool IsByRefType(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return false;
            return (typeInfo.HasElementType && typeInfo.IsByRef);
        }

        public static string GetUnderlyingTypeName(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return string.Empty;
            string fullName = typeInfo.FullName;
            // Names of types without an element type are returned unchanged; only by-ref types
            // lose their suffix.
            if (!typeInfo.HasElementType)
                return fullName;
            if (typeInfo.IsByRef)
                fullName = RemoveByRefSuffix(fullName);
            return fullName;
        }

        public static string GetFullTypeName(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return string.Empty;
            string fullName = typeInfo.FullName;
            // Only nested names are rewritten: Outer+Inner becomes Outer.Inner, the dotted form
            // used to look elements up by full name.
            if (!typeInfo.IsNested)
                return fullName;
            return fullName.Replace(NestedTypeSeparator, NameSeparator);
        }
    }
}
