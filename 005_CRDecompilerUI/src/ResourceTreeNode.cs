using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
	/// <summary>A manifest resource of an assembly, listed under its Resources folder.</summary>
	class ResourceTreeNode : DetailsTreeNode {
		IManifestResourceInfo _Resource;

		public ResourceTreeNode(IManifestResourceInfo resource)
			: base(resource.Name, 87) {
			_Resource = resource;
		}

		public override IMetaDataInfo Info { get { return _Resource; } }
	}
}
