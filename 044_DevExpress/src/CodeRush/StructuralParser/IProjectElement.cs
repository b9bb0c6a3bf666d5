using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A project of the solution, holding its source files.</summary>
	public partial interface IProjectElement : IElement, IHasAttributes
	{
		/// <summary>The attributes the project's files give the assembly ([assembly: ...]).</summary>
		System.Collections.Generic.IEnumerable<IAttributeElement> GetAssemblyAttributes();
		string FilePath { get; }
		new ISolutionElement Solution { get; }
		string RootNamespace { get; }
		bool HasRootNamespace { get; }
		ISourceFileCollection GetAllFiles();
		/// <summary>The project's parsed source files.</summary>
		NodeList AllFiles { get; }
		/// <summary>True for the IDE's project of miscellaneous files.</summary>
		bool IsMiscProject { get; }
	}

	/// <summary>The projects of a solution.</summary>
	public interface IProjectElementCollection : IEnumerable
	{
		int Count { get; }
		IProjectElement this[int index] { get; }
	}
}
