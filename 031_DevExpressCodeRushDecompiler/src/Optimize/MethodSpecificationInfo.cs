/*
 * Pairs an existing method description with a generic method instantiation signature, so the
 * instantiated method can be passed wherever a BaseMethodInfo is expected. Identity members such
 * as definition, handle, name, declaring type, signature and annotation are forwarded to the
 * wrapped object, while the instantiation-specific members come from the stored specification
 * signature.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Decompiler.Syntax;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Analyze;

namespace DevExpress.CodeRush.Decompiler.Optimize {
    class MethodSpecificationInfo : BaseMethodInfo {
        /// <summary>
        /// The wrapped method description, which supplies every forwarded member, so a null here
        /// makes those getters throw.
        /// </summary>
        BaseMethodInfo info;
        IMethodSpecSignature methodSpecSignature;
        public MethodSpecificationInfo(BaseMethodInfo info, IMethodSpecSignature methodSpecSignature) {
            this.info = info;
            this.methodSpecSignature = methodSpecSignature;
        }
        public override MethodDefinition MethodDefinition { get { return info.MethodDefinition; } }
        public override MethodDefinitionHandle MethodHandle { get { return info.MethodHandle; } }
        public override IAssemblyItem Assembly { get { return info.Assembly; } }
        public override TypeDefinitionInfo DeclaringType { get { return info.DeclaringType; } }
        /// <summary>
        /// Returned unchanged from the wrapped method; this class substitutes no type arguments
        /// into it.
        /// </summary>
        public override IMethodSignature Signature { get { return info.Signature; } }
        public override string Name { get { return info.Name; } }
        public override Handle DeclaringTypeHandle { get { return info.DeclaringTypeHandle; } }
        public override IAssemblyItem DeclaringTypeAssembly { get { return info.DeclaringTypeAssembly; } }
        public override IMethodSpecSignature MethodSpecSignature { get { return methodSpecSignature; } }
        /// <summary>
        /// Read from the specification signature on each access rather than cached.
        /// </summary>
        public override IEnumerable<ITypeSignature> TypeArguments { get { return methodSpecSignature.GenericArgumentTypes; } }
        /// <summary>
        /// Always true for this wrapper, whatever the wrapped method reports.
        /// </summary>
        public override bool IsMethodSpec { get { return true; } }
        public override SyntaxAnnotation NavAnnotation { get { return info.NavAnnotation; } }
        public override MethodSignatureInfo SignatureInfo { get { return info.SignatureInfo; } }
    }
}
