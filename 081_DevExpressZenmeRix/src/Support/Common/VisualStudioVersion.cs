namespace DevExpress.ZenmeRix.Common {
	/// <summary>
	/// The version of the IDE, in release order, so versions compare as numbers. The DevNN names
	/// are the internal version numbers of the same releases.
	/// </summary>
	public enum VisualStudioVersion {
		Unknown = -1,
		VS2002 = 1,
		VS2003 = 2,
		VS2005 = 3,
		VS2008 = 4,
		VS2010 = 5,
		VS2012 = 6,
		VS2013 = 7,
		VS2015 = 8,
		Dev15 = 9,
		Dev16 = 10,
		Dev17 = 11,
		Dev18 = 12,
		Dev10 = VS2010,
		Dev11 = VS2012,
		Dev12 = VS2013,
		Dev14 = VS2015,
		VisualStudio2005 = VS2005,
	}
}
