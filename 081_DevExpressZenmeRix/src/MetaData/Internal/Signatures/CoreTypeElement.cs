/*
 * Base for signature elements that stand for plain core types. Every shape query (array, pointer,
 * generic, nested, by-ref, element type, generic parameters) answers false. The assembly falls
 * back to the scope's mscorlib assembly when no real type is resolved.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal abstract class CoreTypeElement : TypeInfoProxyElement {
		public CoreTypeElement(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) { }
		public CoreTypeElement() { }
		public override bool IsArray { get { return false; } }
		public override bool IsPointer { get { return false; } }
		public override bool IsGeneric { get { return false; } }
		public override bool IsNested { get { return false; } }
		public override bool IsGenericParameter { get { return false; } }
		public override bool HasElementType { get { return false; } }
		public override bool IsByRef { get { return false; } }
		public override bool HasGenericParameters { get { return false; } }
		public override IAssemblyInfo Assembly { get { if (RealType == null) return Scope.MscorlibAssembly; return RealType.Assembly; } }
	}
}
