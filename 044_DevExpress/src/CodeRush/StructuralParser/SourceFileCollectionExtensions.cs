using System;

namespace DevExpress.CodeRush.StructuralParser
{
	public static class SourceFileCollectionExtensions
	{
		/// <summary>The index of the file with that name (its path; case is ignored), or -1.</summary>
		public static int IndexOf(this ISourceFileCollection files, string fileName)
		{
			if (files == null)
				return -1;
			for (int i = 0; i < files.Count; i++)
				if (files[i] != null && string.Equals(files[i].Name, fileName, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}
	}
}
