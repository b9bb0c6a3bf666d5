using System;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.Globalization;
using System.Text;
namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	using System.ComponentModel;
	internal class UnresolvedAssemblyInfo : IAssemblyInfo {
		IAssemblyReferenceInfo _Reference;
		public UnresolvedAssemblyInfo(AssemblyReferenceInfo info) {
			_Reference = info;
		}
		#region IAssemblyInfo Members
		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder builder = new StringBuilder();
			if((options & DisplayTextOptions.UseFullAssemblyNames) == DisplayTextOptions.UseFullAssemblyNames)
				builder.Append(FullName);
			else
				builder.Append(Name);
			return builder.ToString();
		}
		public ITypeInfo FindType(TypePredicate predicate) {
			return null;
		}
		public ITypeInfo[] FindAllTypes(TypePredicate predicate) {
			return MemoryHelper.EmptyTypeArray;
		}
		public ITypeInfo FindLastType(TypePredicate predicate) {
			return null;
		}
		public ITypeInfo GetType(string name) {
			return null;
		}
		public ITypeInfo GetType(string name, TypeMatchOptions options) {
			return null;
		}
		public ITypeInfo[] GetTypes() {
			return MemoryHelper.EmptyTypeArray;
		}
		public ITypeInfo[] GetTypes(TypeMatchOptions options) {
			return MemoryHelper.EmptyTypeArray;
		}
		public ITypeInfo GetExportedType(string name) {
			return null;
		}
		public ITypeInfo[] GetExportedTypes() {
			return MemoryHelper.EmptyTypeArray;
		}
		public IModuleInfo GetModule(string name) {
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetModule(byte[] bytes, ScopeOptions options, IAssemblyResolver assemblyResolver, bool hasInternalVisibleAttribute) {
		}
		public IAssemblyInfo Resolve() {
			return _Reference.Resolve();
		}
		public string Name {
			get { return _Reference.Name; }
		}
		public Version Version {
			get { return _Reference.Version; }
		}
		public CultureInfo Culture {
			get { return _Reference.Culture; }
		}
		public byte[] PublicKeyToken {
			get { return _Reference.PublicKeyToken; }
		}
		public string FullName {
			get { return _Reference.FullName; }
		}
		public AssemblyHashAlgorithm HashAlgorithm {
			get { return AssemblyHashAlgorithm.None; }
		}
		public byte[] PublicKey {
			get { return new byte[0]; }
		}
		public IModuleInfo[] Modules {
			get { return new IModuleInfo[0]; }
		}
		public IFileInfo[] Files {
			get { return new IFileInfo[0]; }
		}
		public IManifestResourceInfo[] ManifestResources {
			get { return new IManifestResourceInfo[0]; }
		}
		public bool IsUnresolved {
			get { return true; }
		}
		#endregion
		#region IAssemblyItem Members
		IAssemblyInfo IAssemblyItem.Assembly {
			get { return this; }
		}
		#endregion
		#region IAttributeSupporter Members
		public virtual ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}
		public virtual bool IsDefined(string attribute, bool inherited) {
			return false;
		}
		#endregion
		#region IMetaDataInfo Members
		public IMetaDataInfo FindInfoByToken(int token, ITypeInfo ownerType = null, int parentTypeToken = 0) {
			return null;
		}
		public int GetToken(ref IMetaDataInfo info, bool refShouldBeResolved = true) {
			return 0;
		}
		public int GetMetaDataFlags(int token) {
			return -1;
		}
		public int FindReferenceToken(IMetaDataInfo defInfo) {
			return 0;
		}
		#endregion
		public IEnumerable<KeyValuePair<int, IEnumerable<Instruction>>> EnumerateMethodsWithInstructions() {
			yield break;
		}
		public IEnumerable<IMethodInfo> EnumerateExtensionMethods() {
			yield break;
		}
		public IEnumerable<IMethodInfo> EnumerateDllImports() {
			yield break;
		}
		public IEnumerable<IMethodInfo> EnumeratePossibleOverrides(IMethodInfo method) {
			yield break;
		}
		public IEnumerable<IMethodInfo> EnumerateAllMethods() {
			yield break;
		}
		public IEnumerable<IFieldInfo> EnumerateAllFields() {
			yield break;
		}
	}
}
