/*
 * Two mutable value types hold the facts gathered about one dependency property, such as its
 * names, the expressions that register it, its member and owner types, its flags and its default
 * value. MetaDataDependencyPropertyInfo carries the same data plus resolved ITypeInfo objects for
 * the member and owner types. Both expose the interface Name member as an alias of PropertyName.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser
{
	public struct DependencyPropertyInfo : IDependencyPropertyInfo
	{
		#region IDependencyInfo members
		public string PropertyName { get; set; }
		public string RegisteredName { get; set; }
		public IExpression RegisteredNameExpression { get; set; }
		public IExpression Expression { get; set; }
		public ITypeReferenceExpression MemberType { get; set; }
		public ITypeReferenceExpression OwnerType { get; set; }
		public bool IsAttached { get; set; }
		public bool IsReadonly { get; set; }
		public bool IsPropertyKey { get; set; }
		public bool IsAnimatable { get; set; }
		public bool IsAddOwner { get; set; }
		public bool IsOverrideMetadata { get; set; }
		public IExpression DefaultValue { get; set; }

		/// <summary>
		/// Explicit implementation, so Name is only visible through the interface; reading or
		/// writing it goes straight to PropertyName. Setting it through an interface reference to a
		/// boxed copy changes the box, not the original struct variable.
		/// </summary>
		string IDependencyInfo.Name
		{
			get { return PropertyName; }
			set { PropertyName = value; }
		}
		#endregion
	}

	/// <summary>
	/// Same layout as DependencyPropertyInfo, plus MemberTypeInfo and OwnerTypeInfo holding
	/// resolved type metadata alongside the syntactic type references.
	/// </summary>
	public struct MetaDataDependencyPropertyInfo : IMetaDataDependencyPropertyInfo
	{
		#region IDependencyInfo members
		public string PropertyName { get; set; }
		public string RegisteredName { get; set; }
		public IExpression RegisteredNameExpression { get; set; }
		public IExpression Expression { get; set; }
		public ITypeReferenceExpression MemberType { get; set; }
		public ITypeReferenceExpression OwnerType { get; set; }
		public bool IsAttached { get; set; }
		public bool IsReadonly { get; set; }
		public bool IsPropertyKey { get; set; }
		public bool IsAnimatable { get; set; }
		public bool IsAddOwner { get; set; }
		public bool IsOverrideMetadata { get; set; }
		public IExpression DefaultValue { get; set; }
		public ITypeInfo MemberTypeInfo { get; set; }
		public ITypeInfo OwnerTypeInfo { get; set; }

		string IDependencyInfo.Name
		{
			get { return PropertyName; }
			set { PropertyName = value; }
		}
		#endregion
	}
}
