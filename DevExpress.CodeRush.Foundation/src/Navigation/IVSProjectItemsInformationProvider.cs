using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Foundation.Navigation.QuickFileNav {
	/// <summary>The files, folders and projects of the open solution, and the open files, for quick file navigation.</summary>
	public interface IVSProjectItemsInformationProvider {
		Task<IEnumerable<FileNavigationLocationInfo>> GetFilesInActiveSolution(CancellationToken cancellationToken);
		/// <summary>As GetFilesInActiveSolution, from what was read before where it can.</summary>
		Task<IEnumerable<FileNavigationLocationInfo>> GetCachedFilesInActiveSolution(CancellationToken cancellationToken);
		IEnumerable<FileNavigationLocationInfo> GetOpenFiles();
	}
}
