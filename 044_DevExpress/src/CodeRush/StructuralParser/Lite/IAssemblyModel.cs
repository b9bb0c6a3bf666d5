namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The element model of a referenced compiled assembly: the root that the elements read from
	/// that assembly hang under. Its types are completed (members loaded) on demand.
	/// </summary>
	public partial interface IAssemblyModel : IElement
	{
		/// <summary>The reference (name, path, version) the model was read for.</summary>
		IAssemblyReference Assembly { get; }
		/// <summary>The assemblies the model's assembly lets see its internals (InternalsVisibleTo).</summary>
		string[] FriendAssemblyNames { get; }

		/// <summary>Loads the members of a type of this model that are still to be read; <paramref name="full"/> does the same for its nested types.</summary>
		void CompleteElement(IElement element, bool full);
		void CompleteElementIfNeeded(IElement element);
	}
}
