namespace CR_DecompilerUI {
	/// <summary>Indexes of the tree's images that nodes of no metadata kind use.</summary>
	static class TreeImageIndex {
		public const int Assembly = 82;
	}
}
