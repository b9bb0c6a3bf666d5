/*
 * Decides whether a top-level type should be renamed to match its file. The type must sit in
 * exactly one file and belong to a project. The file name without its extension must differ from
 * the type name in a case-sensitive comparison and must contain no dot or space. GetTypeName and
 * GetBaseFileNameOfType supply the two names that IsAvailable compares.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.IO;

namespace FensaRia
{
    public class RenameTypeToMatchFileHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return false;
            if (type.IsNestedType)
                return false;
            if (type.Files.Count > 1)
                return false;
            if (type.Project == null)
                return false;
            if (type.FirstFile == null)
                return false;

            // When a scope result is supplied it must report a single type, and the name comparison
            // below still applies.
            if (resolveResult != null && !resolveResult.ContainsSingleType)
                return false;

            string fileName = GetBaseFileNameOfType(type);
            string typeName = GetTypeName(type);

            if (string.Compare(fileName, typeName, false) == 0)
                return false;
            // A generic type whose file uses the arity form already counts as matching, e.g. type
            // Cache with two type parameters in Cache`2.cs.
            if (type.IsGeneric && (string.Compare(fileName, string.Format("{0}`{1}", typeName, type.TypeParameters.Count), false) == 0))
                return false;
            // File names with a dot or a space, such as Form1.Designer, are not offered.
            if (fileName.IndexOf(".") >= 0)
                return false;
            if (fileName.IndexOf(" ") >= 0)
                return false;

            return true;
        }

        private string GetTypeName(ITypeElement type)
        {
            string typeName = string.Empty;
            if (type == null)
                return typeName;
            typeName = type.Name;
            // A name wrapped in square brackets, such as [Type], is compared without them, giving
            // Type.
            if (typeName.StartsWith("[") && typeName.EndsWith("]"))
                typeName = typeName.Substring(1, typeName.Length - 2);
            return typeName;
        }

        public static string GetBaseFileNameOfType(ITypeElement type)
        {
            if (type == null)
                return string.Empty;

            if (type.FirstFile == null)
                return string.Empty;

            string firstFile = type.FirstFile.Name;
            if (string.IsNullOrEmpty(firstFile))
                return string.Empty;

            return Path.GetFileNameWithoutExtension(firstFile);
        }
    }
}
