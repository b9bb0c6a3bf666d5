using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Path text as the IDE's project items give it: a folder's path ends with a separator.
	/// </summary>
	public static class PathUtils
	{
		/// <summary>
		/// The path with a directory separator at its end; a path that already ends with one is
		/// returned unchanged.
		/// </summary>
		public static string AddDirSeparatorIfNeed(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;
			char last = path[path.Length - 1];
			if (last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar)
				return path;
			return path + Path.DirectorySeparatorChar;
		}
	}
}
