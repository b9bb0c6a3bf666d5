namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// What LanguageElement.Clone copies. By default the whole subtree (child nodes and detail
	/// nodes) is copied.
	/// </summary>
	public class ElementCloneOptions
	{
		bool _CloneNodes = true;
		bool _CloneUpToMembers;
		bool _CloneRegions;
		bool _PerformParseBeforeClone;
		bool _KeepAccessSpecifierTemplate;

		/// <summary>Options that copy everything; not to be changed by callers.</summary>
		public static ElementCloneOptions Default { get { return new ElementCloneOptions(); } }

		/// <summary>When false the clone gets no child nodes (detail nodes are still copied).</summary>
		public bool CloneNodes { get { return _CloneNodes; } set { _CloneNodes = value; } }
		/// <summary>When true members are copied without their bodies (their child nodes).</summary>
		public bool CloneUpToMembers { get { return _CloneUpToMembers; } set { _CloneUpToMembers = value; } }
		public bool CloneRegions { get { return _CloneRegions; } set { _CloneRegions = value; } }
		public bool PerformParseBeforeClone { get { return _PerformParseBeforeClone; } set { _PerformParseBeforeClone = value; } }
		public bool KeepAccessSpecifierTemplate { get { return _KeepAccessSpecifierTemplate; } set { _KeepAccessSpecifierTemplate = value; } }
	}
}
