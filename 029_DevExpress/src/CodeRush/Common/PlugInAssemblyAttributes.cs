using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Common
{
	/// <summary>
	/// Marks an assembly as a plug-in assembly of the engine: its name, kind, update link,
	/// evaluation dates, the load type it defaults to and whether it may load.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ZenmeRixAssemblyAttribute : Attribute
	{
		public ZenmeRixAssemblyAttribute(string name, ZenmeRixAssemblyType type, LoadAbilityType loadAbility, PlugInLoadType defaultLoadType)
		{
			Name = name;
			Type = type;
			LoadAbility = loadAbility;
			DefaultLoadType = defaultLoadType;
			UpdateLinkText = string.Empty;
			UpdateURL = string.Empty;
		}
		public ZenmeRixAssemblyAttribute(string name, ZenmeRixAssemblyType type)
			: this(name, type, LoadAbilityType.Available, PlugInLoadType.Equilibrium)
		{
		}
		public string Name { get; private set; }
		public ZenmeRixAssemblyType Type { get; private set; }
		public LoadAbilityType LoadAbility { get; private set; }
		public PlugInLoadType DefaultLoadType { get; private set; }
		public string UpdateLinkText { get; set; }
		public string UpdateURL { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime ExpirationDate { get; set; }
	}

	/// <summary>
	/// The older form of ZenmeRixAssemblyAttribute, which the loader still reads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class CodeRushAssemblyAttribute : Attribute
	{
		public CodeRushAssemblyAttribute(string name, ZenmeRixAssemblyType assemblyType)
		{
			Name = name;
			AssemblyType = assemblyType;
			UpdateLinkText = string.Empty;
			UpdateURL = string.Empty;
		}
		public string Name { get; private set; }
		public ZenmeRixAssemblyType AssemblyType { get; private set; }
		public string UpdateLinkText { get; set; }
		public string UpdateURL { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime ExpirationDate { get; set; }
	}

	/// <summary>
	/// Whether the assembly may load when the loader accepts authorized plug-ins only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ZenmeRixAuthorizedAssemblyAttribute : Attribute
	{
		public ZenmeRixAuthorizedAssemblyAttribute(LoadAuthorization authorization)
		{
			Authorization = authorization;
		}
		public LoadAuthorization Authorization { get; private set; }
	}

	/// <summary>
	/// Limits a plug-in assembly to IDE versions from the given one on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class VisualStudioVersionRestrictionAttribute : Attribute
	{
		public VisualStudioVersionRestrictionAttribute(VisualStudioVersion minimumVersion)
		{
			MinimumVersion = minimumVersion;
		}
		public VisualStudioVersion MinimumVersion { get; private set; }
		/// <summary>
		/// Restricted while the running IDE is older than the minimum version.
		/// </summary>
		public bool IsRestricted()
		{
			return !DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(MinimumVersion);
		}
	}

	/// <summary>
	/// Ties a plug-in assembly's loading to whether a product is installed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ZenmeRixProductRestrictionAttribute : Attribute
	{
		public ZenmeRixProductRestrictionAttribute(string productID, RestrictionType restrictionType)
		{
			ProductID = new Guid(productID);
			RestrictionType = restrictionType;
		}
		public Guid ProductID { get; private set; }
		public RestrictionType RestrictionType { get; private set; }
		/// <summary>
		/// OnlyWhenProductInstalled restricts while the product is missing; the two other kinds
		/// while it is installed (for OnlyWhenOtherProductsInstalled the loader then checks
		/// whether another product is installed too).
		/// </summary>
		public bool IsRestricted()
		{
			bool installed = ProductManager.IsProductLoaded(ProductID);
			return RestrictionType == RestrictionType.OnlyWhenProductInstalled ? !installed : installed;
		}
	}
}
