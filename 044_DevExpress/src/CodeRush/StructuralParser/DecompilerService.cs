using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
#pragma warning disable IDE1006 
namespace DevExpress.CodeRush.StructuralParser {
	public interface IDecompilerService {
		IElement DecompileElement(IElement element);
		IDependencyInfo GetDependencyInfo(ITypeInfo typeInfo, string dependencyName);
		IEnumerable<IDependencyInfo> GetDependencyInfos(ITypeInfo typeInfo);
		/// <summary>
		/// InitCaching and StopCaching bound a span of reuse across calls.
		/// </summary>
		void InitCaching();
		void StopCaching();
	}
	/// <summary>
	/// Describes one dependency registration: its names, the registering expression and the owner
	/// and member types.
	/// </summary>
	public interface IDependencyInfo {
		string Name { get; set; }
		string RegisteredName { get; set; }
		IExpression Expression { get; set; }
		ITypeReferenceExpression MemberType { get; set; }
		ITypeReferenceExpression OwnerType { get; set; }
		IExpression RegisteredNameExpression { get; set; }
	}
	/// <summary>
	/// Adds the property-only flags and the default value.
	/// </summary>
	public interface IDependencyPropertyInfo : IDependencyInfo {
		bool IsAttached { get; set; }
		bool IsReadonly { get; set; }
		bool IsPropertyKey { get; set; }
		bool IsAnimatable { get; set; }
		bool IsAddOwner { get; set; }
		bool IsOverrideMetadata { get; set; }
		string PropertyName { get; set; }
		IExpression DefaultValue { get; set; }
	}
}
#pragma warning restore IDE1006 
