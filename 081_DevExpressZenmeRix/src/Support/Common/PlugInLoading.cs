using System;
using System.Xml;

namespace DevExpress.CodeRush.Common
{
	/// <summary>
	/// What loading a plug-in assembly gave. Loaded marks the results where the assembly is in
	/// memory, Failure those where it is not, RestrictedPlugIn those that wait for the products'
	/// restrictions to be checked.
	/// </summary>
	[Flags]
	public enum PlugInLoadResult
	{
		Loaded = 0x1,
		Failure = 0x2,
		RestrictedPlugIn = 0x4,
		Success = Loaded,
		AlreadyLoaded = Loaded | 0x10,
		AlreadyLoading = 0x20,
		DoesNotExists = Failure | 0x40,
		InvalidPlugIn = Failure | 0x80,
		Unauthorized = Failure | 0x100,
		InternalException = Failure | 0x200,
		Restricted = Failure | RestrictedPlugIn,
		SuccessHasRestrictions = Loaded | RestrictedPlugIn,
		FailureHasRestrictions = Failure | RestrictedPlugIn | 0x400
	}

	/// <summary>
	/// Where a plug-in assembly is in its life. NotLoaded is the state of one never loaded.
	/// </summary>
	public enum PlugInState
	{
		NotLoaded = 0,
		Unloaded = NotLoaded,
		Loading,
		Loaded,
		Unloading,
		Restricted
	}

	/// <summary>
	/// When a plug-in assembly loads: at start-up, when the IDE is idle, or when something it
	/// registers is first asked for. Equilibrium takes the default that the assembly states.
	/// </summary>
	public enum PlugInLoadType
	{
		Always = 0,
		Active = Always,
		StartUp = Always,
		Immediate = Always,
		OnIdle = 1,
		OnDemand = 2,
		FirstUse = OnDemand,
		Equilibrium = 3
	}

	/// <summary>
	/// Whether a plug-in assembly may be loaded at all.
	/// </summary>
	public enum LoadAbilityType
	{
		Available = 0,
		Loadable = Available,
		Enable = Available,
		Enabled = Available,
		Disable = 1,
		UnderDevelopment = 2
	}

	/// <summary>
	/// Where a plug-in stands against its evaluation dates.
	/// </summary>
	public enum EvaluationStatus
	{
		Unknown = 0,
		NotEvaluated,
		Evaluation,
		Expired,
		Future
	}

	/// <summary>
	/// Whether an assembly is authorized to load when only authorized plug-ins may load.
	/// </summary>
	public enum LoadAuthorization
	{
		Unauthorized = 0,
		Authorized
	}

	/// <summary>
	/// How a product restriction of a plug-in assembly applies.
	/// </summary>
	public enum RestrictionType
	{
		/// <summary>The plug-in loads only while the product is installed.</summary>
		OnlyWhenProductInstalled = 0,
		/// <summary>The plug-in doesn't load while the product is installed.</summary>
		NotWhenProductInstalled,
		/// <summary>The plug-in loads only while another product than the restricted ones is installed.</summary>
		OnlyWhenOtherProductsInstalled
	}

	/// <summary>
	/// An object the loader keeps in its profiles.
	/// </summary>
	public interface IXmlStorable
	{
		void StoreToXml(XmlWriter writer);
		void LoadFromXml(XmlReader reader);
	}

	/// <summary>
	/// Something a plug-in assembly registers (an action, a service, a tool window...) that loads
	/// the assembly when it is asked for.
	/// </summary>
	public interface IDemandableItem
	{
		DemandType Type { get; }
		string Name { get; }
		bool TriggersLoad { get; set; }
	}

	/// <summary>
	/// The demandable items of a plug-in assembly, by type and name.
	/// </summary>
	public interface IDemandableItemTable
	{
		IDemandableItem this[DemandType type, string name] { get; }
		IDemandableItem[] this[DemandType type] { get; }
		bool Contains(DemandType type, string name);
	}
}
