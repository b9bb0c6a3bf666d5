// Stand-in for the IDE's web-site project model (VsWebSite), which no registry serves: the types
// 057's web project manager names, with the members it uses. Web-site projects are not opened by
// this IDE stand-in, so no object implements them here.
using EnvDTE;

namespace VsWebSite
{
	/// <summary>The automation object of a web-site project.</summary>
	public interface VSWebSite
	{
		AssemblyReferences References { get; }
		VSWebSiteEvents VSWebSiteEvents { get; }
	}

	/// <summary>The assembly references of a web site, indexed from 1.</summary>
	public interface AssemblyReferences
	{
		int Count { get; }
		AssemblyReference Item(object index);
	}

	public interface AssemblyReference
	{
		string Name { get; }
		string FullPath { get; }
		string StrongName { get; }
		Project ContainingProject { get; }
		Project ReferencedProject { get; }
	}

	public interface VSWebSiteEvents
	{
		AssemblyReferencesEvents AssemblyReferencesEvents { get; }
	}

	public delegate void AssemblyReferenceEventHandler(AssemblyReference reference);

	/// <summary>Raised as assembly references are added to or removed from a web site.</summary>
	public interface AssemblyReferencesEvents
	{
		event AssemblyReferenceEventHandler AssemblyReferenceAdded;
		event AssemblyReferenceEventHandler AssemblyReferenceRemoved;
	}
}
