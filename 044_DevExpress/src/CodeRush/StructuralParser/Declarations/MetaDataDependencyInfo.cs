using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A dependency property registration read from metadata: the member and owner types as metadata types too.</summary>
	public interface IMetaDataDependencyPropertyInfo : IDependencyPropertyInfo
	{
		ITypeInfo MemberTypeInfo { get; set; }
		ITypeInfo OwnerTypeInfo { get; set; }
	}

	/// <summary>A routed event registration read from metadata: the handler and owner types as metadata types too.</summary>
	public interface IMetaDataRoutedEventInfo : IRoutedEventInfo
	{
		ITypeInfo MemberTypeInfo { get; set; }
		ITypeInfo OwnerTypeInfo { get; set; }
	}
}
