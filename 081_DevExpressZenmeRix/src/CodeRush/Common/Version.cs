namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// The kind of a build: a released build, or a full product release.
	/// </summary>
	public enum ReleaseType {
		Release,
		Full
	}

	/// <summary>
	/// A product or engine version: major, minor, build and revision numbers and the kind of
	/// release. Versions compare by their numbers in that order.
	/// </summary>
	public class Version : System.IComparable<Version> {
		readonly int _Major;
		readonly int _Minor;
		readonly int _Build;
		readonly int _Revision;
		readonly ReleaseType _ReleaseType;

		public Version(int major, int minor, int build, int revision)
			: this(major, minor, build, revision, ReleaseType.Release) {
		}
		public Version(int major, int minor, int build, int revision, ReleaseType releaseType) {
			_Major = major;
			_Minor = minor;
			_Build = build;
			_Revision = revision;
			_ReleaseType = releaseType;
		}
		/// <summary>
		/// The text shown after a version number for a kind of release; released builds show none.
		/// </summary>
		public static string GetReleaseTypeText(ReleaseType releaseType) {
			switch (releaseType) {
				case ReleaseType.Release:
				case ReleaseType.Full:
					return string.Empty;
				default:
					return releaseType.ToString();
			}
		}
		public int Major { get { return _Major; } }
		public int Minor { get { return _Minor; } }
		public int Build { get { return _Build; } }
		public int Revision { get { return _Revision; } }
		public ReleaseType ReleaseType { get { return _ReleaseType; } }
		public int CompareTo(Version other) {
			if (other == null)
				return 1;
			if (_Major != other._Major)
				return _Major.CompareTo(other._Major);
			if (_Minor != other._Minor)
				return _Minor.CompareTo(other._Minor);
			if (_Build != other._Build)
				return _Build.CompareTo(other._Build);
			return _Revision.CompareTo(other._Revision);
		}
		public override string ToString() {
			return string.Format("{0}.{1}.{2}.{3}", _Major, _Minor, _Build, _Revision);
		}
	}
}
