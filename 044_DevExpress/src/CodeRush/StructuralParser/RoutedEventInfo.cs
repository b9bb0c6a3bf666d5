/*
 * Two mutable value types record a routed event's names, its registering expressions and its
 * member and owner types. MetaDataRoutedEventInfo adds resolved ITypeInfo objects for both types.
 * The interface Name member is an alias of EventName in each.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser
{
	public struct RoutedEventInfo : IRoutedEventInfo
	{
		#region IDependencyInfo members
		/// <summary>
		/// Explicit interface member mapping Name onto EventName in both directions.
		/// </summary>
		string IDependencyInfo.Name
		{
			get { return EventName; }
			set { EventName = value; }
		}
		#endregion
		#region IDependencyInfo members
		public string EventName { get; set; }
		public string RegisteredName { get; set; }
		public IExpression RegisteredNameExpression { get; set; }
		public IExpression Expression { get; set; }
		public ITypeReferenceExpression MemberType { get; set; }
		public ITypeReferenceExpression OwnerType { get; set; }
		#endregion
	}

	/// <summary>
	/// Same fields as RoutedEventInfo, with MemberTypeInfo and OwnerTypeInfo added for resolved
	/// type metadata.
	/// </summary>
	public struct MetaDataRoutedEventInfo : IMetaDataRoutedEventInfo
	{
		#region IDependencyInfo members
		string IDependencyInfo.Name
		{
			get { return EventName; }
			set { EventName = value; }
		}
		#endregion
		#region IDependencyInfo members
		public string EventName { get; set; }
		public string RegisteredName { get; set; }
		public IExpression RegisteredNameExpression { get; set; }
		public IExpression Expression { get; set; }
		public ITypeReferenceExpression MemberType { get; set; }
		public ITypeReferenceExpression OwnerType { get; set; }
		public ITypeInfo MemberTypeInfo { get; set; }
		public ITypeInfo OwnerTypeInfo { get; set; }
		#endregion
	}

}
