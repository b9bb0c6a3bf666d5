/*
 * Finds extension methods whose first parameter targets a given type. Analyze takes the type held
 * by a tree node and lazily walks the extension methods of each assembly in AssemblyInfos. It
 * turns each method that IsExtensionMethod accepts into a result node through
 * CreateAnalyzedMemberNode. Matching compares the first parameter's full name with the type's full
 * name, using a prefix test plus a boundary check.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class ExtendedByAnalyzer : Analyzer {
        internal ExtendedByAnalyzer() { }

        public ExtendedByAnalyzer(IAnalyzeInitiator initiator)
            : base(initiator) { }

        bool IsExtensionMethod(IMethodInfo methodInfo, ITypeInfo extendedTypeInfo) {
            if(!methodInfo.IsStatic || !methodInfo.IsExtensionMethod)
                return false;

            // A method with a null or empty parameter list has no target parameter, so it is
            // rejected.
            IParameterInfo parameter = methodInfo.Parameters != null && methodInfo.Parameters.Length > 0 ? methodInfo.Parameters[0] : null;
            if(parameter == null)
                return false;

            ITypeInfo parameterType = parameter.Type;
            string fullName = parameterType.FullName;
            // Prefix match, so a generic parameter whose full name carries type arguments after
            // the definition's name still matches.
            if(!string.IsNullOrEmpty(fullName))
                return MatchesTypeName(fullName, extendedTypeInfo.FullName);
            // When the parameter type reports no full name, its base type's name is tried instead,
            // and the method is rejected if that is empty too.
            if(parameterType.BaseType != null)
                fullName = parameterType.BaseType.FullName;
            return !string.IsNullOrEmpty(fullName) && MatchesTypeName(fullName, extendedTypeInfo.FullName);
        }
        // The name matches when it equals the type name or continues past it with something
        // other than more of an identifier or a nested/namespace separator.
        static bool MatchesTypeName(string fullName, string typeName) {
            if(string.IsNullOrEmpty(typeName) || !fullName.StartsWith(typeName))
                return false;
            if(fullName.Length == typeName.Length)
                return true;
            // With typeName "N.List", the name "N.List`1" continues with '`' and matches, while
            // "N.ListItem" ('I') and "N.List+Node" ('+') do not.
            char next = fullName[typeName.Length];
            return !char.IsLetterOrDigit(next) && next != '_' && next != '.' && next != '+';
        }
        IEnumerable<TreeNode> AnalyzeTypeExtendedBy(ITypeInfo extendedTypeInfo) {
            if(AssemblyInfos == null)
                yield break;
            // The collection is copied when enumeration starts, so the loops run over a snapshot
            // of the assemblies present at that moment.
            foreach(IAssemblyInfo info in new List<IAssemblyInfo>(AssemblyInfos))
                foreach(IMethodInfo memberInfo in info.EnumerateExtensionMethods()) {
                    if(!IsExtensionMethod(memberInfo, extendedTypeInfo))
                        continue;
                    yield return CreateAnalyzedMemberNode(memberInfo);
                }
        }
        /// <summary>
        /// Returns null, not an empty sequence, when the node, its info or a type is missing, so
        /// callers must handle null.
        /// </summary>
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if(node == null)
                return null;
            IMetaDataInfo info = node.Info;
            if(info == null)
                return null;
            ITypeInfo type = info as ITypeInfo;
            if(type == null)
                return null;
            return AnalyzeTypeExtendedBy(type);
        }
    }
}
